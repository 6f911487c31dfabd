/*
 * An exception that carries a list of names paired with integer codes, alongside its base message.
 * The internal constructor fills both lists from rows of a view opened on the session. The data is
 * exposed as copies, appended to the message text, and kept across serialization under the same
 * two keys that the serialization constructor reads back.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Text;

[Serializable]
public sealed class DetailedException2 : ComExceptionFactory
{
    private IList<string> m_exAPITraceReturnCodes;
    private IList<int> m_exAPITraceValues;

    public DetailedException2(string message, Exception innerException) :
        base(message, innerException)
    {
    }
    public DetailedException2(string message) :
        base(message)
    {
    }
    public DetailedException2()
    {
    }
    /// <summary>
    /// With a null dataKey, both lists stay null, and the getters and Message behave as if no
    /// entries exist. Otherwise the view query is formed by placing dataKey between two table
    /// strings.
    /// </summary>
    internal DetailedException2(NativeSession database, string dataKey)
        : base(StringTable.GetString(289356670))
    {
        if (dataKey != null)
        {
            IList<string> names = new List<string>();
            IList<Int32> codes = new List<Int32>();
            using (ConfigurationSet view = database.OpenView(StringTable.GetString(289356650) + dataKey +
                StringTable.GetString(289356710), new object[0]))
            {
                view.Execute();
                foreach (PropertyStore data in view)
                {
                    // Each record is disposed right after its two columns are read.
                    using (data)
                    {
                        // Column 1 becomes a name and column 2 its code. They are added in pairs,
                        // so both lists end up the same length.
                        names.Add(data.GetString(1));
                        codes.Add(data.GetInt(2));
                    }
                }
            }
            // The fields are set only after the whole view has been read. If Execute or a read
            // throws, they remain null.
            m_exAPITraceReturnCodes = names;
            m_exAPITraceValues = codes;
        }
    }
    protected DetailedException2(SerializationInfo info, StreamingContext context)
        : base(info, context)
    {
        if (info == null)
            throw new ArgumentNullException(StringTable.GetString(289356632));
        // Read back as the lists GetObjectData stored (null when no data key was given).
        this.m_exAPITraceReturnCodes = (IList<string>)info.GetValue(StringTable.GetString(289356718), typeof(IList<string>));
        this.m_exAPITraceValues = (IList<int>)info.GetValue(StringTable.GetString(289356736), typeof(IList<int>));
    }

    /// <summary>
    /// A fresh copy is returned, so callers cannot change the stored list.
    /// </summary>
    public IList<int> GetErrorCodes()
    {
        if (m_exAPITraceValues == null)
            return new List<int>();
        return new List<int>(m_exAPITraceValues);
    }
    public IList<string> GetErrorNames()
    {
        if (m_exAPITraceReturnCodes == null)
            return new List<string>();
        return new List<string>(m_exAPITraceReturnCodes);
    }
    /// <summary>
    /// For names A, B with codes 5, 7, the result is the base message, then a first separator, then
    /// "A(5)", then a second separator, then "B(7)".
    /// </summary>
    public override string Message
    {
        get 
        {
            StringBuilder base_message = new StringBuilder(base.Message);
            if (m_exAPITraceReturnCodes != null)
            {
                for (int index = 0; index < m_exAPITraceReturnCodes.Count; index++)
                {
                    base_message.Append(index == 0 ? StringTable.GetString(289356794) : StringTable.GetString(289381312));
                    base_message.Append(m_exAPITraceReturnCodes[index]);
                    base_message.Append('(');
                    base_message.Append(m_exAPITraceValues[index]);
                    base_message.Append(')');
                }
            }                
            return base_message.ToString();
        }
    }
    /// <summary>
    /// Both lists are stored before the base data, including when they are null.
    /// </summary>
    public override void GetObjectData(SerializationInfo info, StreamingContext context)
    {
        if (info == null)
            throw new ArgumentNullException(StringTable.GetString(289356632));

        info.AddValue(StringTable.GetString(289356718), m_exAPITraceReturnCodes);
        info.AddValue(StringTable.GetString(289356736), m_exAPITraceValues);

        base.GetObjectData(info, context);
    }
}
