/// <summary>
/// The "driver source" cell of a device row: it shows where the driver of the device comes from
/// (its package, or the text for no package or no source) and is drawn with the link view.
/// </summary>
public class DriverSourceCell : GridBase
{
    public DriverSourceCell(string text)
        : base(text)
    {
    }
}
