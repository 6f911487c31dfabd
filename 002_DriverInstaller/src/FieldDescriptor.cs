/*
 * Describes one field by name, value type (short, int, string or Stream), size and the optional,
 * repeated and long-text flags. A descriptor can be parsed from a compact code of one letter plus
 * a size, and GetTypeLetter writes the same form back. In that code the letter picks the type and
 * flags, and its case marks the field as optional. GetTypeCode and Describe give other views of
 * the same fields.
 */
using System;
using System.Globalization;

public sealed class FieldDescriptor
{
    private string name;

    private Type valueType;

    private int size;

    private bool isOptional;

    private bool isRepeated;

    private bool isLongText;

    /// <summary>
    /// The chained call first sets string, size 0 and every flag false. The body then overwrites
    /// these, so the 6-argument constructor's size rules are never applied to parsed values.
    /// </summary>
    public FieldDescriptor(string name, string dataType) : this(name, typeof(string), 0, false, false, false)
    {
        if (name == null)
        {
            throw new ArgumentNullException("name");
        }
        if (dataType == null)
        {
            throw new ArgumentNullException("strDatatype");
        }
        // An empty code throws IndexOutOfRangeException here, and an unknown letter throws. For
        // example, 'j' gives a repeated int and 'l' gives long-text string.
        switch (char.ToLower(dataType[0], System.Globalization.CultureInfo.InvariantCulture))
        {
            case 'i':
                valueType = typeof(int);
                break;
            case 'j':
                valueType = typeof(int);
                isRepeated = true;
                break;
            case 'g':
                valueType = typeof(string);
                isRepeated = true;
                break;
            case 'l':
                valueType = typeof(string);
                isLongText = true;
                break;
            case 's':
                valueType = typeof(string);
                break;
            case 'v':
                valueType = typeof(System.IO.Stream);
                break;
            default:
                throw new ComExceptionFactory();
        }
        // Lowercase means optional and uppercase means required. The rest of the code must be
        // digits: "i" alone or "iX" makes int.Parse throw FormatException.
        isOptional = char.IsLower(dataType[0]);
        size = int.Parse(dataType.Substring(1), System.Globalization.CultureInfo.InvariantCulture.NumberFormat);
        // For example, "I2" becomes a required short of size 2. "i1" becomes a short that keeps
        // size 1, because the forced size of 2 is not applied here.
        if (valueType == typeof(int) && size <= 2)
        {
            valueType = typeof(short);
        }
    }

    public FieldDescriptor(string name, Type type, int size, bool optional) : this(name, type, size, optional, false, false)
    {
    }

    public FieldDescriptor(string name, Type type, int size, bool optional, bool repeated, bool longText)
    {
        if (name == null)
        {
            throw new ArgumentNullException("name");
        }
        // Numeric types get a fixed size and lose the long-text flag, so a passed size is ignored
        // for them. Stream keeps its size, string keeps everything, and any other type throws.
        if (type == typeof(int))
        {
            size = 4;
            longText = false;
        }
        else if (type == typeof(short))
        {
            size = 2;
            longText = false;
        }
        else if (type != typeof(string))
        {
            if (type == typeof(System.IO.Stream))
            {
                longText = false;
            }
            else
            {
                throw new ArgumentOutOfRangeException("newType");
            }
        }
        this.name = name;
        valueType = type;
        this.size = size;
        isOptional = optional;
        isRepeated = repeated;
        isLongText = longText;
    }

    public string GetName()
    {
        return name;
    }

    public Type GetValueType()
    {
        return valueType;
    }

    /// <summary>
    /// String falls through to the last code.
    /// </summary>
    public int GetTypeCode()
    {
        if (valueType == typeof(short))
        {
            return 10;
        }
        if (valueType == typeof(int))
        {
            return 11;
        }
        if (valueType == typeof(System.IO.Stream))
        {
            return 1;
        }
        return 16;
    }

    public int GetSize()
    {
        return size;
    }

    public bool IsOptional()
    {
        return isOptional;
    }

    public bool IsRepeated()
    {
        return isRepeated;
    }

    public bool IsLongText()
    {
        return isLongText;
    }

    public string Describe()
    {
        System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder();
        // Example: an optional string "Name" of size 255 gives "Name[s,255,L".
        stringBuilder.AppendFormat("{0}[", new object[]
        {
            name
        });
        if (valueType == typeof(short))
        {
            stringBuilder.Append("s");
        }
        else if (valueType == typeof(int))
        {
            stringBuilder.Append("i");
        }
        else if (valueType == typeof(string))
        {
            stringBuilder.AppendFormat("s,{0}", new object[]
            {
                size
            });
        }
        else
        {
            stringBuilder.Append("v");
        }
        if (isOptional)
        {
            stringBuilder.Append(",L");
        }
        if (isRepeated)
        {
            stringBuilder.Append(",u");
        }
        if (isLongText)
        {
            stringBuilder.Append(",l");
        }
        return stringBuilder.ToString();
    }

    public string GetTypeLetter()
    {
        char c;
        if (valueType == typeof(short) || valueType == typeof(int))
        {
            c = (isRepeated ? 'j' : 'i');
        }
        else if (valueType == typeof(string))
        {
            // Repeated wins over long text, so a field with both flags is written as 'g' and loses
            // long text when parsed again.
            c = (isRepeated ? 'g' : (isLongText ? 'l' : 's'));
        }
        else
        {
            c = 'v';
        }
        object[] array = new object[2];
        // Example: a required int of size 4 gives "I4", and parsing that gives back the same type,
        // size and flags.
        array[0] = (isOptional ? c : char.ToUpper(c, System.Globalization.CultureInfo.InvariantCulture));
        array[1] = size;
        return string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0}{1}", array);
    }

    public override string ToString()
    {
        return GetName();
    }
}
