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
    }
}
