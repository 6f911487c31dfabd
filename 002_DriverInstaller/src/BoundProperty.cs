/*
 * Holds one named, typed value as a current value plus an original copy, so an edit can be
 * detected, committed or reverted. HasChanges compares the two copies, CommitValue makes the
 * current value the new original, and RevertValue puts the original back. The formatter is built
 * from the value type with invariant culture, so ToString's output does not depend on the user's
 * locale.
 */
using System;

public sealed class BoundProperty
{
    private ValueFormatter formatter;

    private Type valueType;

    private string propertyName;

    private object currentValue;

    private object originalValue;

    public BoundProperty(Type type, string name, object value)
    {
        // The formatter is made once, here, from the same type passed in, and later calls reuse
        // it.
        formatter = new ImageByteConverter(type);
        formatter.SetCulture(System.Globalization.CultureInfo.InvariantCulture);
        valueType = type;
        propertyName = name;
        currentValue = value;
        originalValue = value;
    }

    public ValueFormatter GetValueFormatter()
    {
        return formatter;
    }

    public Type GetValueType()
    {
        return valueType;
    }

    public string GetPropertyName()
    {
        return propertyName;
    }

    public object GetCurrentValue()
    {
        return currentValue;
    }

    public void SetCurrentValue(object value)
    {
        currentValue = value;
    }

    public object GetOriginalValue()
    {
        return originalValue;
    }

    public void SetOriginalValue(object value)
    {
        originalValue = value;
    }

    public bool HasChanges()
    {
        // Two nulls count as unchanged, and a null current value against a non-null original
        // counts as changed.
        if (currentValue == null && originalValue == null)
        {
            return false;
        }
        if (currentValue == null)
        {
            return true;
        }
        // This uses the current value's own Equals, so two boxed ints holding 5 compare equal and
        // report no change.
        return !currentValue.Equals(originalValue);
    }

    public void CommitValue()
    {
        originalValue = currentValue;
    }

    public void RevertValue()
    {
        currentValue = originalValue;
    }

    public override string ToString()
    {
        return "[isModified=" + GetPropertyName() + ", newValue=" + GetValueFormatter().Format(GetCurrentValue());
    }
}
