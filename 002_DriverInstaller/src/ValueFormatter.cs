using System;
using System.ComponentModel;
using System.Globalization;

/// <summary>
/// Handler of the conversion events of a ValueFormatter.
/// </summary>
public delegate void EventCallback(object sender, ConvertEventArgs e);

/// <summary>
/// State of a conversion: still open, done, or failed.
/// </summary>
public enum ConvertStatus
{
    /// <summary>
    /// Nobody has converted the value yet; the next step goes on with it.
    /// </summary>
    Continue,
    Completed,
    Error
}

/// <summary>
/// A value on its way to a destination type. Handlers replace the value and mark the conversion
/// completed or failed.
/// </summary>
public class ConvertEventArgs : EventArgs
{
    private object value;
    private Type destinationType;
    private ConvertStatus status = ConvertStatus.Continue;

    public ConvertEventArgs(object value, Type destinationType)
    {
        this.value = value;
        this.destinationType = destinationType;
    }

    public object GetValue()
    {
        return value;
    }

    public void SetValue(object value)
    {
        this.value = value;
    }

    public Type GetDestinationType()
    {
        return destinationType;
    }

    public ConvertStatus GetStatus()
    {
        return status;
    }

    public void SetStatus(ConvertStatus status)
    {
        this.status = status;
    }
}

/// <summary>
/// Converts a value to another type with the framework's conversions.
/// </summary>
public static class ConverterHelper
{
    /// <summary>
    /// Null gives the default of the type; a value of the type is returned as it is; otherwise
    /// IConvertible, then the value's TypeConverter, then the target's TypeConverter is used.
    /// </summary>
    public static T ConvertTo<T>(object value)
    {
        if (value == null || value == DBNull.Value)
            return default(T);
        if (value is T)
            return (T)value;

        Type target = typeof(T);
        if (value is IConvertible && typeof(IConvertible).IsAssignableFrom(target))
            return (T)Convert.ChangeType(value, target, CultureInfo.InvariantCulture);

        TypeConverter source = TypeDescriptor.GetConverter(value.GetType());
        if (source.CanConvertTo(target))
            return (T)source.ConvertTo(null, CultureInfo.InvariantCulture, value, target);

        TypeConverter destination = TypeDescriptor.GetConverter(target);
        if (destination.CanConvertFrom(value.GetType()))
            return (T)destination.ConvertFrom(null, CultureInfo.InvariantCulture, value);

        throw new InvalidCastException(value.GetType().FullName + " -> " + target.FullName);
    }
}

/// <summary>
/// Validator and formatter of a value: turns text and other objects into a value of the value
/// type and values into text, in its culture. Each step first goes through an event, so mappers
/// (ValueListMapper) can take the conversion over; subclasses add the conversion itself.
/// </summary>
public class ValueFormatter
{
    private Type valueType;
    private CultureInfo culture = CultureInfo.CurrentCulture;
    private bool useDisplayText;

    /// <summary>
    /// Raised when a value is turned into the text shown for it.
    /// </summary>
    public event EventCallback ConvertingValueToDisplay;

    /// <summary>
    /// Raised when an object (text typed by the user, for example) is turned into a value.
    /// </summary>
    public event EventCallback ConvertingObjectToValue;

    /// <summary>
    /// Raised when a value is turned into an object of another type.
    /// </summary>
    public event EventCallback ConvertingValueToObject;

    /// <summary>
    /// Raised when a setting of the formatter changes.
    /// </summary>
    public event EventHandler Changed;

    public ValueFormatter()
    {
    }

    public ValueFormatter(Type valueType)
    {
        this.valueType = valueType;
    }

    public Type GetValueType()
    {
        return valueType;
    }

    /// <summary>
    /// Whether text boxes show the display text of a value (GetDisplay) rather than its plain
    /// text (GetDisplayValue).
    /// </summary>
    public bool UseDisplayText
    {
        get { return useDisplayText; }
        set
        {
            if (useDisplayText != value)
            {
                useDisplayText = value;
                OnChanged(EventArgs.Empty);
            }
        }
    }

    public CultureInfo GetCultureInfo()
    {
        return culture;
    }

    public void SetCulture(CultureInfo culture)
    {
        if (this.culture != culture)
        {
            this.culture = culture;
            OnChanged(EventArgs.Empty);
        }
    }

    protected void OnChanged(EventArgs e)
    {
        if (Changed != null)
            Changed(this, e);
    }

    /// <summary>
    /// True for the text that stands for no value: null or blanks only.
    /// </summary>
    public bool IsNullString(string text)
    {
        return text == null || text.Trim().Length == 0;
    }

    /// <summary>
    /// First step of turning an object into a value: the ConvertingObjectToValue handlers.
    /// </summary>
    protected virtual void ConvertFromValue(ConvertEventArgs e)
    {
        if (ConvertingObjectToValue != null)
            ConvertingObjectToValue(this, e);
    }

    /// <summary>
    /// First step of turning a value into another type: the ConvertingValueToObject handlers.
    /// </summary>
    protected virtual void ConvertToValue(ConvertEventArgs e)
    {
        if (ConvertingValueToObject != null)
            ConvertingValueToObject(this, e);
    }

    /// <summary>
    /// Turns an object into a value of the value type; throws when it can't.
    /// </summary>
    public object ObjectToValue(object obj)
    {
        Type destination = valueType == null ? typeof(object) : valueType;
        ConvertEventArgs e = new ConvertEventArgs(obj, destination);
        ConvertFromValue(e);
        if (e.GetStatus() == ConvertStatus.Error)
            throw new FormatException(Convert.ToString(obj, culture));

        object value = e.GetValue();
        if (value == null)
            return null;
        if (!destination.IsInstanceOfType(value))
            throw new InvalidCastException(value.GetType().FullName + " -> " + destination.FullName);
        if (!IsValidValue(value))
            throw new ArgumentOutOfRangeException(destination.Name, value, null);
        return value;
    }

    /// <summary>
    /// Last check of a converted value; any value is valid here.
    /// </summary>
    protected virtual bool IsValidValue(object value)
    {
        return true;
    }

    /// <summary>
    /// Turns a value into an object of the destination type.
    /// </summary>
    public object ValueToObject(object value, Type destinationType)
    {
        ConvertEventArgs e = new ConvertEventArgs(value, destinationType);
        ConvertToValue(e);
        if (e.GetStatus() == ConvertStatus.Error)
            throw new FormatException(Convert.ToString(value, culture));
        return e.GetValue();
    }

    /// <summary>
    /// Text of a value: empty for null, otherwise the value converted to string.
    /// </summary>
    public string Format(object value)
    {
        if (value == null)
            return string.Empty;
        string text = ValueToObject(value, typeof(string)) as string;
        return text != null ? text : Convert.ToString(value, culture);
    }

    /// <summary>
    /// Text shown for a value: empty for null, else the ConvertingValueToDisplay handlers' text,
    /// else the value's text.
    /// </summary>
    public string GetDisplay(object value)
    {
        if (value == null)
            return string.Empty;

        ConvertEventArgs e = new ConvertEventArgs(value, typeof(string));
        if (ConvertingValueToDisplay != null)
            ConvertingValueToDisplay(this, e);
        if (e.GetStatus() == ConvertStatus.Error)
            throw new FormatException(Convert.ToString(value, culture));
        if (e.GetStatus() == ConvertStatus.Completed)
            return Convert.ToString(e.GetValue(), culture);
        return Format(value);
    }

    /// <summary>
    /// Plain text of a value, as it is edited.
    /// </summary>
    public string GetDisplayValue(object value)
    {
        return Format(value);
    }

    /// <summary>
    /// Parses the text into a value; false when the text is not valid for the value type.
    /// </summary>
    public bool FromText(string text, out object value)
    {
        try
        {
            value = ObjectToValue(text);
            return true;
        }
        catch (Exception)
        {
            value = null;
            return false;
        }
    }
}
