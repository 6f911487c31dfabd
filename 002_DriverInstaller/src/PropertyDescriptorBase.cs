/// <summary>
/// Describes a column of a grid: the object that owns it, its width and whether the grid
/// widens it to fit the cells put in it.
/// </summary>
public class PropertyDescriptorBase
{
    private object m_owner;
    private int m_width = 80;
    private SourceGrid.AutoSizeMode m_autoSizeMode = SourceGrid.AutoSizeMode.EnableAutoSize;

    public PropertyDescriptorBase(object owner)
    {
        m_owner = owner;
    }

    public object GetBaseOwner()
    {
        return m_owner;
    }

    /// <summary>
    /// Width in pixels; a grid that owns the column is laid out (scroll bars) and redrawn when it
    /// changes, as it is when a row height changes.
    /// </summary>
    public int Width
    {
        get { return m_width; }
        set
        {
            if (value < 0)
                value = 0;
            if (m_width == value)
                return;
            m_width = value;
            GridCell owner = m_owner as GridCell;
            if (owner != null)
                owner.UpdateGridLayout();
        }
    }

    public SourceGrid.AutoSizeMode AutoSizeMode
    {
        get { return m_autoSizeMode; }
        set { m_autoSizeMode = value; }
    }
}
