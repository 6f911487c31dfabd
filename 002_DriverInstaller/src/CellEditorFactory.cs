using System;
using System.Drawing.Design;
using System.Collections;
using System.ComponentModel;
using SourceGrid.Cells.Editors;

public static class CellEditorFactory
{
    #region Public methods

    /// <summary>
    /// Predicts the editor needed and derives it from Type
    /// Editors can be:
    /// - ListCellEditor (list of standard values)
    /// - TypeEditorCell
    /// - ConverterCellEditor
    /// </summary>
    public static EditorBase CreateDefaultEditor( Type p_oType )
    {
        // get converter from value type
        TypeConverter converter = TypeDescriptor.GetConverter( p_oType );

        // ask the converter if it supports a list of standard values
        ICollection standardValues = null;
        bool bStandardValuesExclusive = false;
        // TypeDescriptor.GetConverter returns a plain TypeConverter for types without their own,
        // so this branch normally runs.
        if (converter != null)
        {
            // An empty collection is dropped below, so it does not select a list editor with no
            // choices.
            standardValues = converter.GetStandardValues();

            // does it support standard values (aka lists)?
            if ( standardValues != null && standardValues.Count > 0 )
            {
                // are the standard values exclusive? Eg ReadOnlyCollection is exclusive
                // is possible to have a list of standard values that are non-exclusive.
                // an editor proposes standard values (a list) in a combobox, but
                // the user can also modify the list of standard values typing in its own values
                bStandardValuesExclusive = converter.GetStandardValuesExclusive();
            }
            else
            {
                standardValues = null;
                bStandardValuesExclusive = false;
            }
        }

        // check if type has a type editor
        object typeEditor = TypeDescriptor.GetEditor(p_oType, typeof(UITypeEditor));
        // Order sets priority: a UI type editor wins over standard values, and standard values win
        // over plain string conversion.
        if ( typeEditor != null )
        {
            return new TypeEditorCell(p_oType);
        }
        else if ( standardValues != null )
        {
            return new ListCellEditor(p_oType, standardValues, bStandardValuesExclusive);
        }
        else if ( converter != null && converter.CanConvertFrom(typeof(string)) )
        {
            return new ConverterCellEditor(p_oType);
        }

        // Null means the type cannot be edited as text; callers must handle a missing editor.
        return null;
    }

    /// <summary>
    /// Creates an Editor using all data
    /// </summary>
    /// <param name="p_oType"></param>
    /// <param name="p_oDefaultValue"></param>
    /// <param name="p_bAllowNull"></param>
    /// <param name="p_collStandardValues"></param>
    /// <param name="p_bStandardValuesExclusive"></param>
    /// <param name="p_oConverter"></param>
    /// <param name="p_oUiTypeEditor"></param>
    /// <returns></returns>
    public static EditorBase CreateEditor( Type p_oType, object p_oDefaultValue, bool p_bAllowNull, ICollection p_collStandardValues, bool p_bStandardValuesExclusive, TypeConverter p_oConverter, UITypeEditor p_oUiTypeEditor )
    {
        EditorBase oEditor;
        if ( p_oUiTypeEditor == null )
        {
            if ( p_collStandardValues != null )
            {
                // Unlike CreateDefaultEditor, the values are not passed to the constructor; they
                // are assigned in the common block below.
                oEditor = new ListCellEditor(p_oType);
            }
            else if ( p_oConverter != null && p_oConverter.CanConvertFrom( typeof( string ) ) )
            {
                oEditor = new ConverterCellEditor(p_oType);
            }
            else
            {
                oEditor = null;
            }
        }
        else
        {
            TypeEditorCell oEditorType = new TypeEditorCell(p_oType);
            // The supplied editor replaces whatever the cell would look up from the type.
            oEditorType.GetEditorControl().SetEditor( p_oUiTypeEditor );
            oEditor = oEditorType;
        }

        // Shared settings are applied to whichever editor was built, including the list values and
        // exclusivity.
        if ( oEditor != null )
        {
            oEditor.SetConverter(p_oConverter);
            oEditor.SetDefaultValue(p_oDefaultValue);
            oEditor.SetAllowNull(p_bAllowNull);
            oEditor.SetStandardValues(p_collStandardValues);
            oEditor.SetStandardValuesExclusive(p_bStandardValuesExclusive);
        }
        return oEditor;
    }

    #endregion
}
