/*
 * Two property attributes that only carry values for code that reads them through reflection:
 * BoundsAttribute keeps an integer minimum and maximum, and ExtraDataAttribute keeps one object of
 * any type and may be applied several times to the same property.
 */
using System;

/// <summary>
/// The lower and upper bound of a property value.
/// </summary>
[AttributeUsage(AttributeTargets.Property)]
public sealed class BoundsAttribute : Attribute
{
    #region constructors
    /// <summary>
    /// The bounds are stored exactly as given; nothing checks that minValue is at most maxValue.
    /// </summary>
    public BoundsAttribute(int minValue, int maxValue)
    {
        m_minValue = minValue;
        m_maxValue = maxValue;
    }
    #endregion
    #region methods
    public int GetMinValue() { return m_minValue; }
    public int GetMaxValue() { return m_maxValue; }
    #endregion
    #region private declarations
    private int m_minValue;
    private int m_maxValue;
    #endregion
}

/// <summary>
/// Extra data attached to the property.
/// </summary>
[AttributeUsage(AttributeTargets.Property, AllowMultiple = true)]
public sealed class ExtraDataAttribute : Attribute
{
    #region constructors
    public ExtraDataAttribute(object value)
    {
        m_value = value;
    }
    #endregion

    #region properties
    public object Data { get { return m_value; } set { m_value = value; } }
    #endregion

    #region private declarations
    private object m_value;
    #endregion
}
