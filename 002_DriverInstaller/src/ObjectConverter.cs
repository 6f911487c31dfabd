public sealed class DefaultBehaviorRowHeader : ResizableGrid
{
    /// <summary>
    /// Every instance gets a GridDefaultBehavior controller on its model at construction.
    /// </summary>
    public DefaultBehaviorRowHeader()
    {
        AddController(new GridDefaultBehavior());
    }
}
