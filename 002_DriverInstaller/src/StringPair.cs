/// <summary>
/// A key and a value
/// </summary>
public struct StringPair
{
    /// <summary>
    /// The setters are private, so the fields are only set by the constructor; a default StringPair
    /// holds null for both.
    /// </summary>
    private string m_strKey;
    private string m_strValue;

    public StringPair( string p_strKey, string p_strValue )
        : this()
    {
        SetKey( p_strKey );
        SetValue( p_strValue );
    }

    public string GetKey()
    {
        return m_strKey;
    }

    private void SetKey( string p_strKey )
    {
        m_strKey = p_strKey;
    }

    public string GetValue()
    {
        return m_strValue;
    }

    private void SetValue( string p_strValue )
    {
        m_strValue = p_strValue;
    }
}
