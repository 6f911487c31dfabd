/*
 * Opens registry sub keys through the native RegOpenKeyEx call with an explicit registry view, and
 * wraps native key handles into RegistryKey objects by reflection over non-public members.
 * OpenSubKey reads the parent's handle, opens the sub key and passes the result to CreateKey.
 * CreateKey wraps the handle in a handle object that owns it, so disposing the returned key closes
 * the native handle.
 */
using Microsoft.Win32.SafeHandles;
using System;
using System.ComponentModel;
using System.Reflection;
using System.Runtime.InteropServices;

/// <summary>
/// Opens registry keys from native handles.
/// </summary>
public sealed class RegistryHandles
{
    [DllImport("advapi32.dll", EntryPoint = "RegOpenKeyEx", CharSet = CharSet.Auto)]
    public static extern int RegOpenKeyEx(IntPtr key, string subKey, int options, int access, out IntPtr result);

    /// <summary>
    /// Wraps a native handle into a registry key that owns the handle.
    /// </summary>
    public static Microsoft.Win32.RegistryKey OpenKeyFromHandle(IntPtr handle, bool writable)
    {
        return CreateKey(handle, writable, true);
    }

    /// <summary>
    /// Opens a sub key with the given options; returns null if it does not exist.
    /// </summary>
    public static Microsoft.Win32.RegistryKey OpenSubKey(Microsoft.Win32.RegistryKey parent, string name, bool writable, Microsoft.Win32.RegistryView view)
    {
        // A null parent, or one without a handle, yields null before any native call.
        if (parent == null || GetHandle(parent) == IntPtr.Zero)
        {
            return null;
        }

        // KEY_READ
        int access = 0x20019;
        if (writable)
        {
            // KEY_READ | KEY_WRITE
            access |= 0x20006;
        }

        IntPtr result;
        // RegistryView values are the WOW64 access flags, with Default as 0, so OR-ing the view
        // into the mask selects the 32-bit or 64-bit view.
        int status = RegOpenKeyEx(GetHandle(parent), name, 0, access | (int)view, out result);

        // ERROR_FILE_NOT_FOUND
        if (status == 2)
        {
            return null;
        }

        // Any other non-zero status is raised with the Win32 error code in both the message and
        // the inner Win32Exception.
        if (status != 0)
        {
            throw new Exception(String.Format(StringTable.GetString(289389141), status), new Win32Exception(status));
        }

        return CreateKey(result, writable, true);
    }

    #region Private Methods
    static IntPtr GetHandle(Microsoft.Win32.RegistryKey key)
    {
        if (key == null)
        {
            return IntPtr.Zero;
        }

        Type keyType = typeof(Microsoft.Win32.RegistryKey);
        // The handle is read from a non-public field named in the string table. DangerousGetHandle
        // adds no reference, so the parent key must stay open while the handle is used.
        FieldInfo field = keyType.GetField(StringTable.GetString(289389208), BindingFlags.Instance | BindingFlags.NonPublic);
        SafeHandle handle = (SafeHandle)field.GetValue(key);
        return handle.DangerousGetHandle();
    }

    static Microsoft.Win32.RegistryKey CreateKey(IntPtr handle, bool writable, bool ownsHandle)
    {
        if (handle == IntPtr.Zero)
        {
            return null;
        }

        BindingFlags nonPublicFlags = BindingFlags.Instance | BindingFlags.NonPublic;
        BindingFlags publicFlags = BindingFlags.Instance | BindingFlags.Public;

        // The handle type is found by a string-table name in the assembly that defines
        // SafeHandleZeroOrMinusOneIsInvalid. Its (IntPtr, bool) constructor is tried non-public
        // first, then public.
        Type handleType = typeof(SafeHandleZeroOrMinusOneIsInvalid).Assembly.GetType(StringTable.GetString(289389187));
        Type[] handleArguments = new Type[] { typeof(IntPtr), typeof(bool) };

        ConstructorInfo handleConstructor = handleType.GetConstructor(nonPublicFlags, null, handleArguments, null);
        if (handleConstructor == null)
        {
            handleConstructor = handleType.GetConstructor(publicFlags, null, handleArguments, null);
        }

        object safeHandle = handleConstructor.Invoke(new object[] { handle, ownsHandle });

        Type keyType = typeof(Microsoft.Win32.RegistryKey);
        Type[] keyArguments = new Type[] { handleType, typeof(bool) };
        ConstructorInfo keyConstructor = keyType.GetConstructor(nonPublicFlags, null, keyArguments, null);

        Microsoft.Win32.RegistryKey key;
        // A non-public RegistryKey constructor taking the handle and the writable flag is
        // preferred. Otherwise a public static method named in the string table builds the key
        // from the handle alone, without the writable flag.
        if (keyConstructor != null)
        {
            key = (Microsoft.Win32.RegistryKey)keyConstructor.Invoke(new object[] { safeHandle, writable });
        }
        else
        {
            MethodInfo fromHandle = keyType.GetMethod(StringTable.GetString(289389272), new Type[] { handleType });
            key = (Microsoft.Win32.RegistryKey)fromHandle.Invoke(null, new object[] { safeHandle });
        }

        return key;
    }
    #endregion
}
