/// <summary>
/// State of a ComponentCatalog2: idle, or discovering its packages and devices.
/// </summary>
public enum RefreshState
{
    None,
    Discovering
}
