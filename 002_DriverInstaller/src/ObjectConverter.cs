/// <summary>
/// Resizable grid whose constructor adds a GridDefaultBehavior controller.
/// </summary>
public sealed class ObjectConverter : ResizableGrid
{
    public ObjectConverter()
    {
        AddController(new GridDefaultBehavior());
    }
}
