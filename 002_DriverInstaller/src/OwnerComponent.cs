using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;

/// <summary>
/// Grid that shows the items of a list side by side: one column per item, one row per property
/// (PropertyDefinition), with the property names in the fixed first column. The values are read
/// by the cells' ColumnValueModel from the data source.
/// </summary>
public class OwnerComponent : GridCell
{
    private DataSource dataSource = new DataSource(null, null);
    private PropertyDefinitionList definitions = new PropertyDefinitionList();

    public OwnerComponent()
    {
        SetFixedColumns(1);
    }

    protected override GridViewBase CreateView()
    {
        return new ItemColumns(this);
    }

    protected override GridLayoutBase CreateLayout()
    {
        return new PropertyRows(this);
    }

    public DataSource GetDataSource()
    {
        return dataSource;
    }

    /// <summary>
    /// The properties of the items; null while there is no data source.
    /// </summary>
    public PropertyDescriptorList GetPropertyDescriptors()
    {
        return dataSource.GetProperties();
    }

    /// <summary>
    /// The property definitions, one per row.
    /// </summary>
    public new PropertyDefinitionList GetColumns()
    {
        return definitions;
    }

    /// <summary>
    /// The name of the property in the fixed column, then the cell its definition gives for the
    /// item of the column.
    /// </summary>
    public override Cell2 GetCell(int row, int column)
    {
        if (row < 0 || row >= definitions.Count)
            return null;
        PropertyDefinition definition = definitions.GetAt(row);
        if (column < GetFixedColumns())
            return definition.GetHeaderCell();
        return definition.GetCell(GetRows().IndexToDataSourceIndex(column));
    }

    /// <summary>
    /// The list shown by an OwnerComponent, read through the properties of its items.
    /// </summary>
    public sealed class DataSource
    {
        private IList items;
        private PropertyDescriptorList properties;

        internal DataSource(IList items, PropertyDescriptorCollection properties)
        {
            this.items = items;
            this.properties = properties == null ? null : new PropertyDescriptorList(properties);
        }

        public int Count
        {
            get { return items == null ? 0 : items.Count; }
        }

        public object GetItem(int index)
        {
            return items[index];
        }

        /// <summary>
        /// The value of the named property of the item at the index.
        /// </summary>
        public object GetItemValue(int index, string propertyName)
        {
            PropertyDescriptor property = properties == null ? null : properties.Find(propertyName, StringComparison.Ordinal);
            if (property == null)
                throw new ArgumentException(propertyName);
            return property.GetValue(items[index]);
        }

        internal PropertyDescriptorList GetProperties()
        {
            return properties;
        }
    }

    /// <summary>
    /// The properties of the items of a data source.
    /// </summary>
    public sealed class PropertyDescriptorList
    {
        private PropertyDescriptorCollection properties;

        internal PropertyDescriptorList(PropertyDescriptorCollection properties)
        {
            this.properties = properties;
        }

        /// <summary>
        /// The property with the name, compared as asked; null when there is none.
        /// </summary>
        public PropertyDescriptor Find(string name, StringComparison comparison)
        {
            foreach (PropertyDescriptor property in properties)
            {
                if (string.Equals(property.Name, name, comparison))
                    return property;
            }
            return null;
        }
    }

    /// <summary>
    /// The property definitions of an OwnerComponent.
    /// </summary>
    public sealed class PropertyDefinitionList : List<PropertyDefinition>
    {
        public PropertyDefinition GetAt(int index)
        {
            return this[index];
        }
    }

    /// <summary>
    /// Columns of an OwnerComponent: the fixed ones and one per item.
    /// </summary>
    private sealed class ItemColumns : GridViewBase
    {
        public ItemColumns(OwnerComponent grid)
            : base(grid)
        {
        }

        public override int GetCount()
        {
            OwnerComponent grid = (OwnerComponent)GetGrid();
            return grid.GetFixedColumns() + grid.GetDataSource().Count;
        }

        public override int GetWidth(int column)
        {
            return 100;
        }
    }

    /// <summary>
    /// Rows of an OwnerComponent: one per property definition. The grid is transposed, so the
    /// item of a grid index is counted from the fixed columns.
    /// </summary>
    private sealed class PropertyRows : GridLayoutBase
    {
        public PropertyRows(OwnerComponent grid)
            : base(grid)
        {
        }

        public override int GetCount()
        {
            return ((OwnerComponent)GetGrid()).GetColumns().Count;
        }

        public override int GetHeight(int row)
        {
            return GetGrid().Font.Height + 6;
        }

        public override int IndexToDataSourceIndex(int index)
        {
            return index - GetGrid().GetFixedColumns();
        }
    }
}

/// <summary>
/// A condition under which a PropertyDefinition shows the items of some rows with another cell:
/// Matches picks the items, CreateCell makes the cell for them from the definition's
/// fallback cell (a copy of it, which the filter may change).
/// </summary>
public abstract class ConverterFilter
{
    public abstract bool Matches(PropertyDefinition column, int row, object item);

    public virtual Cell2 CreateCell(Cell2 fallback)
    {
        EditableCell cell = fallback as EditableCell;
        return cell == null ? fallback : cell.Clone();
    }
}
