using System;
using System.Collections.Generic;
using System.IO;

/// <summary>
/// A Windows Installer database opened from a file. It opens views on it, gives the file's path
/// to the code that reads its structured storage directly, and deletes the temporary files that
/// could not be deleted at once when it is closed.
/// </summary>
public sealed class NativeSession : NativeHandle
{
    private string storagePath;
    private bool storageEnabled;
    private List<string> pathsToDelete = new List<string>();

    /// <summary>
    /// Opens the database file read-only; storageEnabled allows reading its structured storage
    /// directly from the file.
    /// </summary>
    public NativeSession(string databasePath, bool storageEnabled) : base(Open(databasePath), true)
    {
        this.storagePath = databasePath;
        this.storageEnabled = storageEnabled;
    }

    private static IntPtr Open(string databasePath)
    {
        int databaseHandle;
        uint result = NativeMethods.OpenDatabase(databasePath, IntPtr.Zero, out databaseHandle);
        if (result != 0) throw ComExceptionFactory.GetError(result);
        return (IntPtr) databaseHandle;
    }

    /// <summary>
    /// Opens a view for the query; args are the values of its '?' markers, passed when the view
    /// is executed.
    /// </summary>
    public ConfigurationSet OpenView(string sql, object[] args)
    {
        int viewHandle;
        uint result = NativeMethods.OpenView((int) handle, sql, out viewHandle);
        if (result != 0) throw ComExceptionFactory.GetError(result);
        return new ConfigurationSet((IntPtr) viewHandle, this, sql, args);
    }

    public bool IsStorageEnabled()
    {
        return storageEnabled;
    }

    /// <summary>
    /// The path of the database file.
    /// </summary>
    public string GetStoragePath()
    {
        return storagePath;
    }

    /// <summary>
    /// Keeps a file that could not be deleted, to delete it when the database is closed.
    /// </summary>
    public void AddPathToDelete(string path)
    {
        if (!pathsToDelete.Contains(path)) pathsToDelete.Add(path);
    }

    protected override void Dispose(bool disposing)
    {
        base.Dispose(disposing);
        foreach (string path in pathsToDelete)
        {
            try
            {
                File.Delete(path);
            }
            catch (IOException)
            {
                // Still in use: left behind in the temporary folder.
            }
        }
        pathsToDelete.Clear();
    }
}
