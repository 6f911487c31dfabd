using System;
using System.Runtime.InteropServices;
using System.Text;

/// <summary>
/// P/Invoke declarations of the Windows Installer (msi.dll) record, view and database
/// functions. Handles are passed as int (MSIHANDLE); the functions return a Windows error code
/// (0 = success, 234 = buffer too small, 259 = no more items). This class also hides the
/// framework's inaccessible class of the same name.
/// </summary>
internal static class NativeMethods
{
    /// <summary>
    /// Creates a record with the given number of fields (MsiCreateRecord) and returns its handle,
    /// 0 on failure. The second argument is reserved and not passed on.
    /// </summary>
    internal static int OuCreateBuffer(uint count, int reserved)
    {
        return MsiCreateRecord(count);
    }

    [DllImport("msi.dll", EntryPoint = "MsiCreateRecord", ExactSpelling = true)]
    private static extern int MsiCreateRecord(uint cParams);

    /// <summary>
    /// Destroys a handle (MsiCloseHandle); the handle must not be used afterwards.
    /// </summary>
    [DllImport("msi.dll", EntryPoint = "MsiCloseHandle", ExactSpelling = true)]
    internal static extern uint OuDestroy(int handle);

    [DllImport("msi.dll", EntryPoint = "MsiRecordGetFieldCount", ExactSpelling = true)]
    internal static extern uint OuGetCount(int hRecord);

    [DllImport("msi.dll", EntryPoint = "MsiRecordIsNull", ExactSpelling = true)]
    [return: MarshalAs(UnmanagedType.Bool)]
    internal static extern bool OuIsNullField(int hRecord, uint iField);

    [DllImport("msi.dll", EntryPoint = "MsiRecordDataSize", ExactSpelling = true)]
    internal static extern uint OuGetLength(int hRecord, uint iField);

    /// <summary>
    /// Returns int.MinValue (MSI_NULL_INTEGER) for a null or non-integer field.
    /// </summary>
    [DllImport("msi.dll", EntryPoint = "MsiRecordGetInteger", ExactSpelling = true)]
    internal static extern int OuGetValueInt(int hRecord, uint iField);

    [DllImport("msi.dll", EntryPoint = "MsiRecordSetInteger", ExactSpelling = true)]
    internal static extern uint OuSetValueInt(int hRecord, uint iField, int iValue);

    [DllImport("msi.dll", EntryPoint = "MsiRecordGetStringW", CharSet = CharSet.Unicode, ExactSpelling = true)]
    internal static extern uint OuGetValueString(int hRecord, uint iField, StringBuilder szValueBuf, ref uint pcchValueBuf);

    [DllImport("msi.dll", EntryPoint = "MsiRecordSetStringW", CharSet = CharSet.Unicode, ExactSpelling = true)]
    internal static extern uint OuSetValueString(int hRecord, uint iField, string szValue);

    /// <summary>
    /// Sets a stream field from a file (MsiRecordSetStream); a null path resets the stream
    /// of the field.
    /// </summary>
    [DllImport("msi.dll", EntryPoint = "MsiRecordSetStreamW", CharSet = CharSet.Unicode, ExactSpelling = true)]
    internal static extern uint OuSetValueStreamFromFile(int hRecord, uint iField, string szFilePath);

    /// <summary>
    /// Reads the next bytes of a stream field (MsiRecordReadStream); pcbDataBuf holds the buffer
    /// size going in and the number of bytes read coming out.
    /// </summary>
    [DllImport("msi.dll", EntryPoint = "MsiRecordReadStream", ExactSpelling = true)]
    internal static extern uint OuReadStream(int hRecord, uint iField, byte[] szDataBuf, ref uint pcbDataBuf);

    /// <summary>
    /// Formats a record (MsiFormatRecord); hInstall is 0 when no install session resolves
    /// the properties.
    /// </summary>
    [DllImport("msi.dll", EntryPoint = "MsiFormatRecordW", CharSet = CharSet.Unicode, ExactSpelling = true)]
    internal static extern uint OuFormat(int hInstall, int hRecord, StringBuilder szResultBuf, ref uint pcchResultBuf);

    /// <summary>
    /// Opens a database file (MsiOpenDatabase); persist (IntPtr)0 opens it read-only.
    /// </summary>
    [DllImport("msi.dll", EntryPoint = "MsiOpenDatabaseW", CharSet = CharSet.Unicode, ExactSpelling = true)]
    internal static extern uint OpenDatabase(string szDatabasePath, IntPtr szPersist, out int phDatabase);

    [DllImport("msi.dll", EntryPoint = "MsiDatabaseGetPrimaryKeysW", CharSet = CharSet.Unicode, ExactSpelling = true)]
    internal static extern uint GetPrimaryKeys(int hDatabase, string szTableName, out int phRecord);

    [DllImport("msi.dll", EntryPoint = "MsiDatabaseOpenViewW", CharSet = CharSet.Unicode, ExactSpelling = true)]
    internal static extern uint OpenView(int hDatabase, string szQuery, out int phView);

    /// <summary>
    /// Executes a view (MsiViewExecute); hRecord holds the values of the query's '?' markers,
    /// or is 0 when there are none.
    /// </summary>
    [DllImport("msi.dll", EntryPoint = "MsiViewExecute", ExactSpelling = true)]
    internal static extern uint ViewExecute(int hView, int hRecord);

    [DllImport("msi.dll", EntryPoint = "MsiViewFetch", ExactSpelling = true)]
    internal static extern uint ViewFetch(int hView, out int phRecord);

    /// <summary>
    /// Returns a record with the column names (eColumnInfo 0) or the column types (1) of a view
    /// (MsiViewGetColumnInfo).
    /// </summary>
    [DllImport("msi.dll", EntryPoint = "MsiViewGetColumnInfo", ExactSpelling = true)]
    internal static extern uint ViewGetColumnInfo(int hView, int eColumnInfo, out int phRecord);
}
