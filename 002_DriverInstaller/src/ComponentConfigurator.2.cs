public sealed partial class ComponentConfigurator
{
    /// <summary>
    /// Kind of the party on whose behalf a network component is installed or removed (OBO_TOKEN_TYPE of
    /// the network configuration API), the Kind of InstallParams.
    /// </summary>
    internal enum SP_CLASS
    {
        /// <summary>
        /// OBO_USER: on behalf of the user.
        /// </summary>
        SPCLASS_ADAPTER = 1,
        /// <summary>
        /// OBO_COMPONENT: on behalf of another network component.
        /// </summary>
        SPCLASS_COMPONENT = 2,
        /// <summary>
        /// OBO_SOFTWARE: on behalf of a software package.
        /// </summary>
        SPCLASS_SOFTWARE = 3
    }
}
