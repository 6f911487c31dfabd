using System;

/// <summary>
/// Owner of a native handle (a Windows Installer record, view or database, or a camera feature
/// handle). The field handle and GetHandle() read the same value. An owning instance closes the
/// handle when it is disposed; a non-owning one only forgets it.
/// </summary>
public abstract class NativeHandle : IDisposable
{
    /// <summary>
    /// The native handle; IntPtr.Zero once the instance is disposed.
    /// </summary>
    internal IntPtr handle;

    private bool owner;

    protected NativeHandle(IntPtr handle, bool owner)
    {
        this.handle = handle;
        this.owner = owner;
    }

    public IntPtr GetHandle()
    {
        return handle;
    }

    public void Dispose()
    {
        Dispose(true);
    }

    /// <summary>
    /// Closes the handle if this instance owns it (MsiCloseHandle); a failure to close is not
    /// reported, since the handle is given up either way.
    /// </summary>
    protected virtual void Dispose(bool disposing)
    {
        if (owner && handle != IntPtr.Zero)
        {
            NativeMethods.OuDestroy((int) handle);
        }
        handle = IntPtr.Zero;
    }
}
