using System;
using System.Collections.Generic;
using System.ComponentModel;

/// <summary>
/// Describes a property of the owner and the cells used to show it.
/// </summary>
public sealed class PropertyDefinition : PropertyDescriptorBase
{
    private string m_propertyName;
    private PropertyDescriptor m_descriptor;
    private Cell2 m_headerCell;
    private Cell2 m_fallbackCell;
    private List<ConverterFilter> m_filters = new List<ConverterFilter>();
    private Dictionary<ConverterFilter, Cell2> m_filterCells = new Dictionary<ConverterFilter, Cell2>();

    #region Constructors
    public PropertyDefinition(OwnerComponent owner)
        : base(owner)
    {
        m_headerCell = new TextLabel(string.Empty);
        m_fallbackCell = new ReflectedEditor();
    }

    public PropertyDefinition(OwnerComponent owner, Cell2 headerCell, Cell2 fallbackCell, string propertyName)
        : base(owner)
    {
        m_propertyName = propertyName;
        m_headerCell = headerCell;
        m_fallbackCell = fallbackCell;
    }
    #endregion

    public static PropertyDefinition CreateDefault(OwnerComponent owner)
    {
        return new PropertyDefinition(owner, new GridHeaderConfig(), new ObjectConverter(), null);
    }

    public OwnerComponent GetOwner()
    {
        return (OwnerComponent)GetBaseOwner();
    }

    public string GetPropertyName()
    {
        return m_propertyName;
    }

    public void SetPropertyName(string propertyName)
    {
        m_propertyName = propertyName;
        // A changed name invalidates the cached descriptor so the next lookup finds the new
        // property.
        m_descriptor = null;
    }

    public void ResetDescriptor()
    {
        m_descriptor = null;
    }

    /// <summary>
    /// Looks up the descriptor of the property on the owner, ignoring case.
    /// </summary>
    public PropertyDescriptor GetPropertyDescriptor()
    {
        // The descriptor is cached after the first successful lookup; a failed lookup stays null
        // and is tried again on the next call.
        if (m_descriptor == null && GetOwner().GetPropertyDescriptors() != null)
        {
            m_descriptor = GetOwner().GetPropertyDescriptors().Find(GetPropertyName(), StringComparison.InvariantCultureIgnoreCase);
        }

        return m_descriptor;
    }

    public Cell2 GetHeaderCell()
    {
        return m_headerCell;
    }

    public void SetHeaderCell(Cell2 cell)
    {
        m_headerCell = cell;
    }

    public Cell2 GetFallbackCell()
    {
        return m_fallbackCell;
    }

    public void SetFallbackCell(Cell2 cell)
    {
        m_fallbackCell = cell;
    }

    public List<ConverterFilter> GetFilters()
    {
        return m_filters;
    }

    /// <summary>
    /// Returns the cell for the given row, using the first filter that matches.
    /// </summary>
    public Cell2 GetCell(int row)
    {
        // Filters are tried in list order and the first match wins; with no match the fallback
        // cell is returned itself.
        object value = GetOwner().GetDataSource().GetItem(row);

        foreach (ConverterFilter filter in GetFilters())
        {
            if (filter.Matches(this, row, value))
            {
                Cell2 cell;
                // One cell is made per filter from the fallback and reused for every row;
                // changing the fallback later does not affect cells already made.
                if (!m_filterCells.TryGetValue(filter, out cell))
                {
                    cell = filter.CreateCell(GetFallbackCell());
                    m_filterCells.Add(filter, cell);
                }

                return cell;
            }
        }

        return GetFallbackCell();
    }
}
