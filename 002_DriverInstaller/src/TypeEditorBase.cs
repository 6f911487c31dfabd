using System;
using System.Collections;
using System.ComponentModel;
using System.Globalization;

/// <summary>
/// Validator of a value of one type: keeps the type, its standard values (and whether only they
/// are allowed), and whether text may be converted; a subclass supplies the
/// converter that follows the type (RefreshConverter).
/// </summary>
public abstract class TypeEditorBase : ValueFormatter
{
    private ICollection standardValues;
    private bool standardValuesExclusive;
    private readonly bool allowStringConversion = true;

    protected TypeEditorBase()
    {
    }

    protected TypeEditorBase(Type valueType) : base(valueType)
    {
        RefreshConverter();
    }

    /// <summary>
    /// Called when the value type is set, so the subclass can pick the converter of that type.
    /// </summary>
    protected virtual void RefreshConverter()
    {
        // The settings that depend on the converter are refreshed by the subclass; here only
        // the listeners are told that the formatter changed.
        OnChanged(EventArgs.Empty);
    }

    /// <summary>
    /// Whether values may be entered and shown as text.
    /// </summary>
    public bool GetAllowStringConversion()
    {
        return allowStringConversion;
    }

    public virtual bool CanConvertFromString()
    {
        return GetAllowStringConversion();
    }

    public ICollection GetStandardValues()
    {
        return standardValues;
    }

    public void SetStandardValues(ICollection value)
    {
        standardValues = value;
    }

    /// <summary>
    /// True when only the standard values are valid.
    /// </summary>
    public bool IsStandardValuesExclusive()
    {
        return standardValuesExclusive;
    }

    public void SetStandardValuesExclusive(bool value)
    {
        standardValuesExclusive = value;
    }

    /// <summary>
    /// When only the standard values are valid, a value that is not one of them is refused.
    /// </summary>
    protected override bool IsValidValue(object value)
    {
        if (!standardValuesExclusive || standardValues == null || value == null)
            return true;
        foreach (object standard in standardValues)
        {
            if (object.Equals(standard, value))
                return true;
        }
        return false;
    }
}

/// <summary>
/// Converter of date and time values that shows them in one format and reads them in that format
/// or in any of the custom formats. A format is a .NET date and time pattern or one of the
/// names Long, Short and Time, which stand for the long date, short date and long time pattern
/// of the culture.
/// </summary>
public class ChoiceSource : TypeConverter
{
    private string format;
    private string[] customFormats;

    public ChoiceSource(string format, string[] customFormats)
    {
        this.format = format;
        this.customFormats = customFormats == null ? new string[0] : customFormats;
    }

    private static string ToPattern(string name)
    {
        switch (name)
        {
            case "Long": return "D";
            case "Short": return "d";
            case "Time": return "T";
            default: return name;
        }
    }

    public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
    {
        return sourceType == typeof(string) || base.CanConvertFrom(context, sourceType);
    }

    public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
    {
        return destinationType == typeof(string) || destinationType == typeof(DateTime) || base.CanConvertTo(context, destinationType);
    }

    public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
    {
        string text = value as string;
        if (text == null)
            return base.ConvertFrom(context, culture, value);
        if (text.Trim().Length == 0)
            return null;

        culture = culture == null ? CultureInfo.CurrentCulture : culture;
        string[] patterns = new string[customFormats.Length + 1];
        patterns[0] = ToPattern(format);
        for (int i = 0; i < customFormats.Length; i++)
            patterns[i + 1] = ToPattern(customFormats[i]);

        DateTime result;
        if (DateTime.TryParseExact(text.Trim(), patterns, culture, DateTimeStyles.AllowWhiteSpaces, out result))
            return result;
        // Text in none of the formats is read as any date and time the culture understands.
        return DateTime.Parse(text, culture);
    }

    public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
    {
        if (value is DateTime)
        {
            culture = culture == null ? CultureInfo.CurrentCulture : culture;
            if (destinationType == typeof(string))
                return ((DateTime)value).ToString(ToPattern(format), culture);
            if (destinationType == typeof(DateTime))
                return value;
        }
        if (value == null && destinationType == typeof(string))
            return string.Empty;
        return base.ConvertTo(context, culture, value, destinationType);
    }
}
