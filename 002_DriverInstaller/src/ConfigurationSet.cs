using System;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;

/// <summary>
/// A view of a Windows Installer database: a query with the values of its '?' markers.
/// Execute() executes it (again from the first row), enumerating it fetches its rows
/// as records, GetItems() gives its columns, GetTables() the tables it reads.
/// </summary>
public sealed class ConfigurationSet : NativeHandle, IEnumerable<PropertyStore>
{
    private NativeSession session;
    private string sql;
    private object[] args;
    private ItemCollection items;
    private IList<ParameterInfo> tables;

    internal ConfigurationSet(IntPtr handle, NativeSession session, string sql, object[] args) : base(handle, true)
    {
        this.session = session;
        this.sql = sql;
        this.args = args;
    }

    public NativeSession GetContext()
    {
        return session;
    }

    /// <summary>
    /// Executes the query with its marker values; the next fetch returns the first row.
    /// </summary>
    public void Execute()
    {
        uint result;
        if (args == null || args.Length == 0)
        {
            result = NativeMethods.ViewExecute((int) handle, 0);
        }
        else
        {
            using (PropertyStore values = new PropertyStore(args))
            {
                result = NativeMethods.ViewExecute((int) handle, (int) values.handle);
            }
        }
        if (result != 0) throw ComExceptionFactory.GetError(result);
    }

    /// <summary>
    /// Fetches the rows of the executed view; each row is a record the caller disposes.
    /// </summary>
    public IEnumerator<PropertyStore> GetEnumerator()
    {
        while (true)
        {
            int recordHandle;
            uint result = NativeMethods.ViewFetch((int) handle, out recordHandle);
            if (result == 259) yield break;
            if (result != 0) throw ComExceptionFactory.GetError(result);
            yield return new PropertyStore((IntPtr) recordHandle, true, this);
        }
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
        return GetEnumerator();
    }

    /// <summary>
    /// The columns of the view, read once.
    /// </summary>
    public ItemCollection GetItems()
    {
        if (items == null) items = new ItemCollection(this);
        return items;
    }

    /// <summary>
    /// The tables named in the FROM clause of the query, described once from the database.
    /// </summary>
    public IList<ParameterInfo> GetTables()
    {
        if (tables == null)
        {
            List<ParameterInfo> list = new List<ParameterInfo>();
            Match from = Regex.Match(sql ?? string.Empty, @"\bFROM\s+(?<tables>.+?)(?:\s+WHERE\b|\s+ORDER\s+BY\b|$)", RegexOptions.IgnoreCase | RegexOptions.Singleline);
            if (from.Success)
            {
                foreach (string table in from.Groups["tables"].Value.Split(','))
                {
                    string name = table.Trim().Trim('`');
                    if (name.Length > 0) list.Add(new ParameterInfo(session, name));
                }
            }
            tables = list.AsReadOnly();
        }
        return tables;
    }
}
