/*
 * Drives a process-wide COM network configuration root to list components, read and toggle their
 * bindings, and install or uninstall components from INF files. The constructor creates the root
 * once per process and can take its write lock. Instances then share that root through a counter
 * guarded by CS_COUNTER, and the last Dispose releases both the lock and the root. Each query or
 * change method fetches COM sub-objects from the root and copies what it needs into plain
 * ComponentInfo, DeviceInfo and BindingEntry snapshots. It then releases every COM object and
 * forces a collection in finally blocks. SetBindingEnabled, InstallComponent and
 * UninstallComponent pass each COMException to HandleCOMException, which flags a reboot, logs and
 * swallows known codes, or rethrows with a readable message.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.ComponentModel;
using Microsoft.Win32;
using System.IO;
using System.Diagnostics;

public sealed partial class ComponentConfigurator : IDisposable
{
    /// <summary>
    /// Class and interface identifiers handed to CoCreateInstance and QueryClassInterface.
    /// ConfigRootInterfaceId, QueryInterfaceId and InstallerInterfaceId hold the same values as the
    /// Guid attributes on IConfigRoot, IComponentQuery and IComponentInstaller, so the objects
    /// returned for them can be cast to those imports; changing one side alone breaks the casts.
    /// GetComponents queries ComponentListServiceId, while GetComponentsWithBindings and
    /// InstallComponent query InstallServiceId.
    /// </summary>
    internal static class ClassIds
    {
        static internal Guid ConfigRootClassId = new Guid("{5b35af30-265d-11d3-bf2a-0000f803b47f}");
        static internal Guid ConfigRootInterfaceId = new Guid("{C0E8AE93-306E-11D1-AACF-00805FC1270E}");
        static internal Guid QueryInterfaceId = new Guid("{C0E8AE97-306E-11D1-AACF-00805FC1270E}");
        static internal Guid InstallerInterfaceId = new Guid("{C0E8AE9D-306E-11D1-AACF-00805FC1270E}");
        static internal Guid ComponentListServiceId = new Guid(0x4d36e972, 0xe325, 0x11ce, 0xbf, 0xc1, 0x08, 0x00, 0x2b, 0xe1, 0x03, 0x18);
        static internal Guid ClassificationServiceId = new Guid(0x4d36e973, 0xe325, 0x11ce, 0xbf, 0xc1, 0x08, 0x00, 0x2b, 0xe1, 0x03, 0x18);
        static internal Guid InstallServiceId = new Guid(0x4d36e974, 0xe325, 0x11ce, 0xbf, 0xc1, 0x08, 0x00, 0x2b, 0xe1, 0x03, 0x18);
        static internal Guid UnusedServiceId = new Guid(0x4d36e975, 0xe325, 0x11ce, 0xbf, 0xc1, 0x08, 0x00, 0x2b, 0xe1, 0x03, 0x18);
    }

    /// <summary>
    /// Single-bit flags combined with |, so one characteristics word can hold several.
    /// GetComponents compares only the bits under 0x7F, the seven values from NCF_VIRTUAL to
    /// NCF_MULTIPORT_INSTANCED_ADAPTER. ComponentInfo.IsFilterComponent tests NCF_FILTER and
    /// NCF_LW_FILTER. Enum.Format with "X" prints the whole raw value in hexadecimal for the trace
    /// lines.
    /// </summary>
    [Flags]
    internal enum COMPONENT_CHARACTERISTICS
    {
        NCF_VIRTUAL = 0x1,
        NCF_SOFTWARE_ENUMERATED = 0x2,
        NCF_PHYSICAL = 0x4,
        NCF_HIDDEN = 0x8,
        NCF_NO_SERVICE = 0x10,
        NCF_NOT_USER_REMOVABLE = 0x20,
        NCF_MULTIPORT_INSTANCED_ADAPTER = 0x40,
        NCF_HAS_UI = 0x80,
        NCF_SINGLE_INSTANCE = 0x100,
        NCF_FILTER = 0x400,
        NCF_DONTEXPOSELOWER = 0x1000,
        NCF_HIDE_BINDING = 0x2000,
        NCF_NDIS_PROTOCOL = 0x4000,
        NCF_FIXED_BINDING = 0x20000,
        NCF_LW_FILTER = 0x40000,
    };

    /// <summary>
    /// The one COM root shared by all instances in the process; null means none is live. The first
    /// constructor creates it, the query and change methods call through it, and the last counted
    /// Release clears it. Those methods therefore need at least one undisposed instance to exist
    /// while they run.
    /// </summary>
    static private IConfigRoot pNetCFG = null;
    /// <summary>
    /// Lock object taken by both the constructor and Release, so creating the root, counting
    /// instances and the final release never interleave between threads.
    /// </summary>
    static private object CS_COUNTER = new object();
    /// <summary>
    /// Number of successfully constructed instances not yet disposed. It is raised once per
    /// successful constructor and lowered once per first Dispose. The finalizer path does not lower
    /// it, so an instance that is never disposed keeps the root and its lock alive for the rest of
    /// the process.
    /// </summary>
    static private int counter = 0;
    /// <summary>
    /// Set by the first Release call of either kind; afterwards Release skips the counted release,
    /// so a second Dispose cannot lower the counter twice.
    /// </summary>
    private bool m_Disposed = false;

    /// <summary>
    /// HRESULTs that HandleCOMException traces and swallows. 0x0004A020 is tested earlier there as
    /// the reboot signal, so for that code this entry is never consulted.
    /// </summary>
    internal static readonly int[] BenignErrorCodes =
    {
        0x0004A025,
        0x0004A022,
        0x0004A020,
        0x0004A023
    };

    /// <summary>
    /// A second set of codes that HandleCOMException traces and swallows just like
    /// BenignErrorCodes. Values with the top bit set need unchecked casts because
    /// COMException.ErrorCode is a signed int; 0x8004A026 becomes a negative number.
    /// </summary>
    internal static readonly int[] SkippableErrorCodes =
    {
        unchecked((int)0x8004A026),
        unchecked((int)0x8004A028),
        unchecked((int)0x8004A022),
        0x0004A024
    };

    /// <summary>
    /// Readable messages for failing HRESULTs, keyed by the signed ErrorCode and filled by the
    /// static constructor. GetCOMExceptionMessage falls back to the exception's own text for any
    /// code missing here.
    /// </summary>
    internal static readonly Dictionary<int, string> ErrorMessages = new Dictionary<int, string>();

    /// <summary>
    /// Class context passed to CoCreateInstance; 0x1 is the in-process server context, so the root
    /// is loaded into this process.
    /// </summary>
    internal static uint ClsContext = 0x1;

    // OLE32 import

    [DllImport("ole32.Dll", EntryPoint = "CoCreateInstance")]
    internal static extern int CoCreateInstance(
        ref Guid clsid,
        [MarshalAs(UnmanagedType.IUnknown)] object inner,
        uint context,
        ref Guid uuid,
        [MarshalAs(UnmanagedType.IUnknown)] out object rReturnedComObject);

    /// <summary>
    /// Runs once before the class is first used, so ErrorMessages is filled before any
    /// HandleCOMException call. The unchecked casts turn each failure HRESULT into the negative int
    /// that COMException.ErrorCode reports.
    /// </summary>
    static ComponentConfigurator()
    {
        ErrorMessages[unchecked((int)0x8004A020)] = "The network configuration is already initialized.";
        ErrorMessages[unchecked((int)0x8004A021)] = "The network configuration is not initialized.";
        ErrorMessages[unchecked((int)0x8004A024)] = "The network configuration could not acquire the write lock.";
        ErrorMessages[unchecked((int)0x8004A025)] = "A reboot is required before the network configuration can be changed.";
        ErrorMessages[unchecked((int)0x8004A027)] = "The network adapter could not be found.";
        ErrorMessages[unchecked((int)0x8004A029)] = "The maximum number of filters has been reached.";
    }

    /// <summary>
    /// clientDescription and acquireWriteLock take effect only when this call creates the root. An
    /// instance built while a root exists reuses it as it is, locked or not, whatever its own
    /// arguments. Each successful construction should be paired with exactly one Dispose, since
    /// only Dispose lowers the shared counter.
    /// </summary>
    public ComponentConfigurator(string clientDescription, bool acquireWriteLock)
    {
        object cfg;
        lock (CS_COUNTER)
        {
            // The COM root and its write lock are process-wide and shared by every instance; the
            // counter tracks live instances so only the last Dispose releases them, and is raised
            // only once the root is ready, so a failed constructor leaves it unchanged.
            if (pNetCFG == null)
            {
                Trace.WriteLine("VimbaXDriverInstaller: Initialize CLR Helper");
                cfg = new object();
                // CoCreateInstance reports failure through its return value rather than throwing.
                // Any non-zero result, including success codes other than 0, is treated as failure
                // and wrapped in a Win32Exception.
                int rval = CoCreateInstance(ref ClassIds.ConfigRootClassId, null, ClsContext, ref ClassIds.ConfigRootInterfaceId, out cfg);
                if (rval != 0)
                {
                    // Thrown before the counter is raised and while pNetCFG is still null, so the
                    // next constructor retries creation.
                    throw new Win32Exception(rval);
                }
                // The cast makes the runtime query the created object for IConfigRoot, whose Guid
                // equals the ConfigRootInterfaceId just requested.
                pNetCFG = (IConfigRoot)cfg;
                if (acquireWriteLock)
                {
                    // The lock manager is reached by casting the same root, which queries it for
                    // ILockManager; no separate object is created, so releasing the root also
                    // covers it.
                    ILockManager pLock = (ILockManager)pNetCFG;
                    string pszwLock = null;
                    try
                    {
                        // Timeout is in milliseconds, so this waits up to 5 seconds; clientDescription is
                        // passed as this client's description, and on contention the out string
                        // names the current holder.
                        pLock.AcquireLock(5000, clientDescription, out pszwLock);
                    }
                    catch
                    {
                        // Without the lock the root is dropped, so no later instance runs unlocked
                        // and the next constructor creates it and asks for the lock again.
                        Marshal.ReleaseComObject(pNetCFG);
                        pNetCFG = null;
                        throw;
                    }
                    finally
                    {
                        // Runs in finally so the holder is logged even when AcquireLock throws
                        // because the lock is taken; the exception still propagates out of the
                        // constructor, with the counter unchanged.
                        if (!string.IsNullOrEmpty(pszwLock))
                        {
                            Trace.WriteLine(string.Format("VimbaX: Failed to acquire lock, already locked by: \"{0}\"", pszwLock));
                        }
                    }
                }
                // Reached only on the creating path, after the lock, if requested, is held; later
                // instances skip it along with the rest of the setup.
                pNetCFG.SetWindowHandle(IntPtr.Zero);
            }
            // Every successful construction raises the counter, whether it created the root or
            // not; the trace shows 1 for the creator and 2 for a second instance built while the
            // first is alive.
            counter++;
            Trace.WriteLine(string.Format("VimbaX: Reference existing CLR Helper ({0})", counter));
        }
    }

    /// <summary>
    /// Passes false, so the finalizer only marks the instance disposed and never touches the shared
    /// counter, lock or root; only Dispose takes part in the counted release.
    /// </summary>
    ~ComponentConfigurator()
    {
        Release(false);
    }

    /// <summary>
    /// Gives back this instance's share of the root. Only a first call with isDisposing true lowers
    /// the counter. When the count reaches 0, the write lock is released before the root's runtime
    /// wrapper is released, and pNetCFG is cleared so the next constructor builds a fresh root and
    /// asks for the lock again.
    /// </summary>
    protected void Release(bool isDisposing)
    {
        if (!m_Disposed && isDisposing)
        {
            lock (CS_COUNTER)
            {
                counter--;
                if (counter == 0 && pNetCFG != null)
                {
                    Trace.WriteLine("VimbaXDriverInstaller: Release CLR Helper");
                    ILockManager pLock = (ILockManager)pNetCFG;
                    // The lock is released through the root cast to ILockManager, and it must
                    // happen before ReleaseComObject, because the root cannot be called after
                    // that.
                    pLock.ReleaseLock();
                    Marshal.ReleaseComObject(pNetCFG);
                    pNetCFG = null;
                    // forcefully call the garbage collector to assure clearing the COM object reference and thus the
                    // INetCfg lock
                    GC.Collect();
                }
                Trace.WriteLine(string.Format("VimbaXDriverInstaller: CLR Helper remaining references: ({0})", counter));
            }
        }
        m_Disposed = true;
    }

    /// <summary>
    /// Lists components from the ComponentListServiceId class. A component is kept only if it has a
    /// rank and a characteristics value whose low seven bits are exactly NCF_VIRTUAL or
    /// NCF_PHYSICAL. Returns DeviceInfo snapshots that hold no COM reference, or an empty array
    /// when nothing qualifies. Failing to get the query object or the enumerator throws, and every
    /// COM object obtained is released in finally.
    /// </summary>
    public DeviceInfo[] GetComponents()
    {
        List<DeviceInfo> components = new List<DeviceInfo>();
        object obj = new object();
        IComponentQuery utility = null;
        IComponentEnumerator pEnumNetCfgComponent = null;
        IComponent pNetCfgComponent = null;
        try
        {
            // The import is not PreserveSig, so a failing HRESULT here surfaces as a COMException
            // that leaves the method after the finally block runs.
            pNetCFG.QueryClassInterface(ref ClassIds.ComponentListServiceId, ref ClassIds.QueryInterfaceId, out obj);
            utility = (IComponentQuery)obj;
            if (utility == null) throw new Exception("Unable to query utility class.");
            utility.GetComponentList(out obj);
            pEnumNetCfgComponent = (IComponentEnumerator)obj;
            if (pEnumNetCfgComponent == null) throw new Exception("Failed to enumerate components.");
            pEnumNetCfgComponent.ResetComponents();

            int fetched;
            // Fetches one component per call; the loop relies on the out object being null once no
            // component is left, since casting null yields null.
            pEnumNetCfgComponent.NextComponent(1, out obj, out fetched);
            pNetCfgComponent = (IComponent)obj;
            while (pNetCfgComponent != null)
            {
                string description;
                pNetCfgComponent.GetDescription(out description);
                string displayName;
                pNetCfgComponent.GetDisplayName(out displayName);
                int pulStatus;
                // GetRank can throw for a component; -1 then marks it, and the checks below skip
                // it. The rank is marshalled as an unsigned 32-bit value into an int, so a stored
                // rank of 0xFFFFFFFF would also read as -1.
                try
                {
                    pNetCfgComponent.GetRank(out pulStatus);
                }
                catch (COMException)
                {
                    pulStatus = -1;
                }
                int characteristics;
                pNetCfgComponent.GetCharacteristics(out characteristics);

                // When COM reports zero characteristics, the Characteristics value is read from
                // the component's registry key, opened through its handle. Only an int value
                // replaces the zero. A missing key, a missing value or another type leaves 0, and
                // the component is then skipped as having no physical device.
                if (characteristics == 0)
                {
                    IntPtr handle;
                    pNetCfgComponent.GetHandle(out handle);
                    RegistryKey key = RegistryHandles.OpenKeyFromHandle(handle, false);
                    if (key != null)
                    {
                        object value = key.GetValue("Characteristics");
                        if (value != null && value is int)
                        {
                            characteristics = (int)value;
                        }
                    }
                }

                // The checks run in order, so only the first reason that applies is logged:
                // missing rank, then zero characteristics, then a type other than purely virtual
                // or purely physical.
                if (pulStatus == -1)
                {
                    Trace.WriteLine(string.Format("VimbaXDriverInstaller: Skipping component without rank \"{0}\" ({1})", description, displayName));
                }
                else if (characteristics == 0)
                {
                    Trace.WriteLine(string.Format("VimbaXDriverInstaller: No physical device \"{0}\" ({1})", description, displayName));
                }
                else if ((characteristics & 0x7F) != (int)COMPONENT_CHARACTERISTICS.NCF_VIRTUAL &&
                         (characteristics & 0x7F) != (int)COMPONENT_CHARACTERISTICS.NCF_PHYSICAL)
                {
                    Trace.WriteLine(string.Format("VimbaXDriverInstaller: Skiping non virtual or physical interface {0} ({1}) (0x{2})", description, displayName, Enum.Format(typeof(COMPONENT_CHARACTERISTICS), characteristics, "X")));
                }
                else
                {
                    // DeviceInfo copies its strings in the constructor, so it stays valid after
                    // pNetCfgComponent is released further down.
                    DeviceInfo netComponent = new DeviceInfo(pNetCfgComponent);
                    Trace.WriteLine(string.Format("VimbaXDriverInstaller: Added Component \"{0}\"", netComponent));
                    Trace.Indent();
                    Trace.WriteLine(string.Format("Internal Name: {0}", netComponent.GetInstanceId()));
                    Trace.WriteLine(string.Format("Class GUID   : {0}", netComponent.GetClassGuid()));
                    Trace.WriteLine(string.Format("Display Name : {0}", netComponent.GetDescription()));
                    Trace.WriteLine(string.Format("Installed FLT: {0}", netComponent.GetDisplayName()));
                    Trace.WriteLine(string.Format("LANA Number  : {0}", netComponent.GetHelpText()));
                    Trace.WriteLine(string.Format("Characteristics: {0}", Enum.Format(typeof(COMPONENT_CHARACTERISTICS), characteristics, "X")));
                    Trace.WriteLine(string.Format("Problem Code : {0}", pulStatus));
                    Trace.Unindent();
                    components.Add(netComponent);
                }

                // The current component is released before the next is fetched, so at most one
                // component wrapper is alive inside the loop and the finally block only has to
                // handle the one held when an exception breaks the loop.
                Marshal.ReleaseComObject(pNetCfgComponent);
                pNetCfgComponent = null;
                // forcefully call the garbage collector to assure clearing the COM object (not used anymore) will not
                // access the previous locked INetCfg lock
                GC.Collect();

                pEnumNetCfgComponent.NextComponent(1, out obj, out fetched);
                pNetCfgComponent = (IComponent)obj;
            }
            return components.ToArray();
        }
        finally
        {
            // Non-null here only if an exception left the loop mid-iteration; a normal exit ends
            // the loop with it null.
            if (pNetCfgComponent != null)
            {
                Marshal.ReleaseComObject(pNetCfgComponent);
                pNetCfgComponent = null;
            }
            if (pEnumNetCfgComponent != null)
            {
                Marshal.ReleaseComObject(pEnumNetCfgComponent);
                pEnumNetCfgComponent = null;
            }
            if (utility != null)
            {
                Marshal.ReleaseComObject(utility);
                utility = null;
            }
            // forcefully call the garbage collector to assure clearing the COM object reference and thus the
            // INetCfg lock may be released later
            GC.Collect();
        }
    }

    /// <summary>
    /// Unlike GetComponents, this lists from the InstallServiceId class and applies no filtering.
    /// It loads each component's binding list into its ComponentInfo and traces every binding as ON
    /// or OFF. Returns snapshots that hold no COM reference, and releases every COM object in
    /// finally as GetComponents does.
    /// </summary>
    public ComponentInfo[] GetComponentsWithBindings()
    {
        List<ComponentInfo> components = new List<ComponentInfo>();
        object obj = new object();
        IComponentQuery utility = null;
        IComponentEnumerator pEnumNetCfgComponent = null;
        IComponent pNetCfgComponent = null;
        try
        {
            pNetCFG.QueryClassInterface(ref ClassIds.InstallServiceId, ref ClassIds.QueryInterfaceId, out obj);
            utility = (IComponentQuery)obj;
            if (utility == null) throw new Exception("Unable to query utility class.");
            utility.GetComponentList(out obj);
            pEnumNetCfgComponent = (IComponentEnumerator)obj;
            if (pEnumNetCfgComponent == null) throw new Exception("Failed to enumerate components.");
            pEnumNetCfgComponent.ResetComponents();

            int fetched;
            pEnumNetCfgComponent.NextComponent(1, out obj, out fetched);
            pNetCfgComponent = (IComponent)obj;
            while (pNetCfgComponent != null)
            {
                ComponentInfo netComponent = new ComponentInfo(pNetCfgComponent);
                IBindingEnumerator pEnumBindings = null;
                try
                {
                    // Casting the component queries it for IBindingProvider. The enumerator that
                    // GetBindings returns is walked by LoadBindings and released in the finally
                    // below, whether or not loading succeeds.
                    IBindingProvider pBindingProvider = (IBindingProvider)pNetCfgComponent;
                    if (pBindingProvider != null)
                    {
                        pBindingProvider.GetBindings(1, out obj);
                        pEnumBindings = (IBindingEnumerator)obj;
                        netComponent.LoadBindings(pEnumBindings);
                    }
                }
                finally
                {
                    if (pEnumBindings != null)
                    {
                        Marshal.ReleaseComObject(pEnumBindings);
                        pEnumBindings = null;
                    }
                    GC.Collect();
                }
                Trace.WriteLine(string.Format("VimbaXDriverInstaller: Added Component \"{0}\"", netComponent));
                Trace.Indent();
                Trace.WriteLine(string.Format("Internal Name: {0}", netComponent.GetInstanceId()));
                Trace.WriteLine(string.Format("Class GUID   : {0}", netComponent.GetClassGuid()));
                Trace.WriteLine(string.Format("Display Name : {0}", netComponent.GetDescription()));
                Trace.WriteLine(string.Format("Installed FLT: {0}", netComponent.GetDisplayName()));
                Trace.WriteLine(string.Format("Characteristics: {0}", Enum.Format(typeof(COMPONENT_CHARACTERISTICS), netComponent.GetCharacteristics(), "X")));
                Trace.WriteLine("Bindable Components:");
                Trace.Indent();
                // LoadBindings has set the array by this point; had it thrown, the exception would
                // already have left the method through the finally blocks.
                foreach (BindingEntry b in netComponent.GetBindings())
                {
                    Trace.WriteLine(string.Format("{0}{1}", b.IsEnabled() ? "ON:  " : "OFF: ", b.GetBindingName()));
                }
                Trace.Unindent();
                Trace.Unindent();
                components.Add(netComponent);

                Marshal.ReleaseComObject(pNetCfgComponent);
                pNetCfgComponent = null;
                // forcefully call the garbage collector to assure clearing the COM object (not used anymore) will not
                // access the previous locked INetCfg lock
                GC.Collect();

                pEnumNetCfgComponent.NextComponent(1, out obj, out fetched);
                pNetCfgComponent = (IComponent)obj;
            }
            return components.ToArray();
        }
        finally
        {
            if (pNetCfgComponent != null)
            {
                Marshal.ReleaseComObject(pNetCfgComponent);
                pNetCfgComponent = null;
            }
            if (pEnumNetCfgComponent != null)
            {
                Marshal.ReleaseComObject(pEnumNetCfgComponent);
                pEnumNetCfgComponent = null;
            }
            if (utility != null)
            {
                Marshal.ReleaseComObject(utility);
                utility = null;
            }
            // forcefully call the garbage collector to assure clearing the COM object reference and thus the
            // INetCfg lock may be released later
            GC.Collect();
        }
    }

    /// <summary>
    /// Looks up one component by instance id on the root and returns a ComponentInfo with its
    /// bindings loaded, or null when the lookup yields no object. COMExceptions from the lookup or
    /// the binding calls reach the caller directly; this method does not pass them to
    /// HandleCOMException.
    /// </summary>
    public ComponentInfo FindComponent(string id)
    {
        object obj = new object();
        IComponent pNetCfgComponent = null;
        try
        {
            pNetCFG.FindComponentById(id, out obj);
            pNetCfgComponent = (IComponent)obj;
            if (pNetCfgComponent == null) return null;
            ComponentInfo netComponent = new ComponentInfo(pNetCfgComponent);
            IBindingEnumerator pEnumBindings = null;
            try
            {
                IBindingProvider pBindingProvider = (IBindingProvider)pNetCfgComponent;
                if (pBindingProvider != null)
                {
                    pBindingProvider.GetBindings(1, out obj);
                    pEnumBindings = (IBindingEnumerator)obj;
                    netComponent.LoadBindings(pEnumBindings);
                }
            }
            finally
            {
                if (pEnumBindings != null)
                {
                    Marshal.ReleaseComObject(pEnumBindings);
                    pEnumBindings = null;
                }
                GC.Collect();
            }
            // The snapshot holds no COM reference, so releasing pNetCfgComponent in the outer
            // finally does not affect what is returned.
            return netComponent;
        }
        finally
        {
            if (pNetCfgComponent != null)
            {
                Marshal.ReleaseComObject(pNetCfgComponent);
                pNetCfgComponent = null;
            }
            // forcefully call the garbage collector to assure clearing the COM object reference and thus the
            // INetCfg lock may be released later
            GC.Collect();
        }
    }

    /// <summary>
    /// Finds componentId and walks its bindings, comparing each binding's lower name with
    /// lowerComponentId case-insensitively. The first match is enabled or disabled as bEnable says,
    /// and the change is committed at once. If no binding matches, nothing is changed and no error
    /// is raised. bRequiresReboot is only ever set to true, never cleared, so its starting value is
    /// the caller's choice.
    /// </summary>
    public void SetBindingEnabled(string componentId, string lowerComponentId, bool bEnable, ref bool bRequiresReboot)
    {
        object obj = new object();
        IComponent pNetCfgComponent = null;
        try
        {
            // Only COMException is handled here. The "Unable to find component" exception and any
            // other type go straight to the caller after the outer finally releases the component.
            try
            {
                pNetCFG.FindComponentById(componentId, out obj);
                pNetCfgComponent = (IComponent)obj;
                if (pNetCfgComponent == null)
                {
                    throw new Exception(string.Format("Unable to find component: {0}", componentId));
                }

                IBindingEnumerator pEnumBindings = null;
                IBindingItem pBinding = null;
                try
                {
                    IBindingProvider pBindingProvider = (IBindingProvider)pNetCfgComponent;
                    if (pBindingProvider != null)
                    {
                        pBindingProvider.GetBindings(1, out obj);
                        pEnumBindings = (IBindingEnumerator)obj;
                        pEnumBindings.ResetBindings();
                        int pceltFetched;
                        pEnumBindings.NextBinding(1, out obj, out pceltFetched);
                        pBinding = (IBindingItem)obj;
                        while (pBinding != null)
                        {
                            string pszwName;
                            pBinding.GetBindingName(out pszwName);
                            // A binding name "upper->lower" splits into ["upper", "lower"], so
                            // parts[1] is "lower". With "a->b->c", parts[1] is "b". A name without
                            // "->" gives one element, and parts[1] throws
                            // IndexOutOfRangeException, which is not a COMException and leaves the
                            // method.
                            string[] parts = pszwName.Split(new string[] { "->" }, StringSplitOptions.None);
                            string pszwLower = parts[1];
                            if (string.Compare(pszwLower, lowerComponentId, true) == 0)
                            {
                                // ApplyChanges commits right after this single change. The break
                                // leaves pBinding set, so the finally below releases the matched
                                // binding.
                                pBinding.SetBindingEnabled(bEnable);
                                pNetCFG.ApplyChanges();
                                break;
                            }
                            Marshal.ReleaseComObject(pBinding);
                            pBinding = null;
                            GC.Collect();

                            pEnumBindings.NextBinding(1, out obj, out pceltFetched);
                            pBinding = (IBindingItem)obj;
                        }
                    }
                }
                finally
                {
                    if (pBinding != null)
                    {
                        Marshal.ReleaseComObject(pBinding);
                        pBinding = null;
                    }
                    if (pEnumBindings != null)
                    {
                        Marshal.ReleaseComObject(pEnumBindings);
                        pEnumBindings = null;
                    }
                    GC.Collect();
                }
            }
            catch (COMException e)
            {
                // If HandleCOMException returns, because it flagged a reboot or ignored the code,
                // the method ends normally even though the change or its commit may not have
                // happened.
                HandleCOMException(e, ref bRequiresReboot);
            }
        }
        finally
        {
            if (pNetCfgComponent != null)
            {
                Marshal.ReleaseComObject(pNetCfgComponent);
                pNetCfgComponent = null;
            }
            // forcefully call the garbage collector to assure clearing the COM object reference and thus the
            // INetCfg lock may be released later
            GC.Collect();
        }
    }

    /// <summary>
    /// Installs a component from an INF file through the install service. The path is first
    /// resolved by DriverFileHelper.TryResolveString. On old OS versions the INF files are then
    /// copied into the system folder, and DriverFileHelper.ResolveNonInfDriverVerUpdate runs with
    /// the path as given. Finally the resolved INF is installed with SPCLASS_ADAPTER parameters and
    /// committed with ApplyChanges. COMExceptions go through HandleCOMException, while IO errors
    /// from the copy step and other exceptions reach the caller.
    /// </summary>
    public void InstallComponent(string infFile, ref bool bRequiresReboot)
    {
        string inf = DriverFileHelper.TryResolveString(infFile);
        object obj = new object();
        IComponentInstaller utilityClass = null;
        IComponent pInstalledComponent = null;
        InstallParams pPreInstallInfo;
        try
        {
            try
            {
                // Applies when the major version is 5 or lower. Every *.inf at the top level of
                // infFile's folder is copied, overwriting files of the same name. The folder comes
                // from infFile as passed, not from the resolved inf.
                if (Environment.OSVersion.Version.Major <= 5)
                {
                    /**
                     * On MS XP copy INF-file, because the OS does search PnP device drivers in C:\WINDOWS\INF only
                     **/
                    string systemInfFolder = Path.Combine(Environment.GetEnvironmentVariable("WINDIR"), "INF");
                    string infFolder = Path.GetDirectoryName(infFile);
                    Trace.WriteLine(string.Format("Searching INF files in {0} ...", infFolder, systemInfFolder));
                    foreach (string infSourceFile in Directory.GetFiles(infFolder, "*.inf", SearchOption.TopDirectoryOnly))
                    {
                        string infTargetFile = Path.Combine(systemInfFolder, Path.GetFileName(infSourceFile));
                        Trace.WriteLine(string.Format("Copy INF file {0} to {1}", infSourceFile, infTargetFile));
                        File.Copy(infSourceFile, infTargetFile, true);
                        Trace.WriteLine("INF copied.");
                    }
                }

                DriverFileHelper.ResolveNonInfDriverVerUpdate(infFile);

                Trace.WriteLine(string.Format("Start installing driver using INF-file {0}", inf));
                pNetCFG.QueryClassInterface(ref ClassIds.InstallServiceId, ref ClassIds.InstallerInterfaceId, out obj);
                utilityClass = (IComponentInstaller)obj;
                if (utilityClass == null) throw new Exception("Unable to query utility class.");
                // Every field except Kind is null or false, so the native block carries only the
                // class kind, marshalled as a 4-byte integer.
                pPreInstallInfo = new InstallParams();
                pPreInstallInfo.Kind = SP_CLASS.SPCLASS_ADAPTER;
                pPreInstallInfo.Reserved = null;
                pPreInstallInfo.Name = null;
                pPreInstallInfo.Caption = null;
                pPreInstallInfo.Path = null;
                pPreInstallInfo.IsSilent = false;
                // The block is sized by Marshal.SizeOf, the unmanaged size of the sequential
                // layout. It is freed in finally right after the call, so the pointer is valid
                // only for the duration of InstallComponentFromInf.
                IntPtr pPreInstallInfoPtr = Marshal.AllocHGlobal(Marshal.SizeOf(pPreInstallInfo));
                try
                {
                    // fDeleteOld is false because the block is freshly allocated. All string and
                    // object fields are null, so the single FreeHGlobal covers all native memory
                    // set up here. A non-null string field would get its own native copy that
                    // FreeHGlobal does not free.
                    Marshal.StructureToPtr(pPreInstallInfo, pPreInstallInfoPtr, false);
                    // The installed component comes back through obj and is released in the outer
                    // finally; nothing from it is returned to the caller.
                    utilityClass.InstallComponentFromInf(inf, pPreInstallInfoPtr, 2, 0, null, null, out obj);
                    pInstalledComponent = (IComponent)obj;
                }
                finally
                {
                    Marshal.FreeHGlobal(pPreInstallInfoPtr);
                }
                // Commits the install. A COMException from it also goes through
                // HandleCOMException, which decides whether the method still returns normally.
                pNetCFG.ApplyChanges();
                Trace.WriteLine("Finished installing driver.");
            }
            catch (COMException e)
            {
                HandleCOMException(e, ref bRequiresReboot);
            }
        }
        finally
        {
            if (pInstalledComponent != null)
            {
                Marshal.ReleaseComObject(pInstalledComponent);
                pInstalledComponent = null;
            }
            if (utilityClass != null)
            {
                Marshal.ReleaseComObject(utilityClass);
                utilityClass = null;
            }
            // forcefully call the garbage collector to assure clearing the COM object reference and thus the
            // INetCfg lock may be released later
            GC.Collect();
        }
    }

    /// <summary>
    /// Finds the component by id and asks the root for the class object named by the component's
    /// own service guid. It reaches that object's installer interface by casting and uninstalls the
    /// component with the same SPCLASS_ADAPTER parameters InstallComponent uses, then commits with
    /// ApplyChanges. A missing component throws a plain Exception; COM failures go through
    /// HandleCOMException.
    /// </summary>
    public void UninstallComponent(string id, ref bool bRequiresReboot)
    {
        object obj = new object();
        IComponentQuery utility = null;
        IComponent pNetCfgComponent = null;
        try
        {
            try
            {
                pNetCFG.FindComponentById(id, out obj);
                pNetCfgComponent = (IComponent)obj;
                if (pNetCfgComponent == null)
                {
                    throw new Exception(string.Format("Unable to find component: {0}", id));
                }
                Guid serviceGuid;
                pNetCfgComponent.GetServiceGuid(out serviceGuid);
                pNetCFG.QueryClassInterface(ref serviceGuid, ref ClassIds.QueryInterfaceId, out obj);
                utility = (IComponentQuery)obj;
                if (utility == null)
                {
                    throw new Exception("Unable to query component class.");
                }
                // The cast queries the same object for IComponentInstaller and shares its runtime
                // wrapper, so releasing utility in finally also covers utilityClass.
                IComponentInstaller utilityClass = (IComponentInstaller)utility;
                if (utilityClass == null)
                {
                    throw new Exception("Unable to query utility class.");
                }
                InstallParams pPreInstallInfo;
                pPreInstallInfo = new InstallParams();
                pPreInstallInfo.Kind = SP_CLASS.SPCLASS_ADAPTER;
                pPreInstallInfo.Reserved = null;
                pPreInstallInfo.Name = null;
                pPreInstallInfo.Caption = null;
                pPreInstallInfo.Path = null;
                pPreInstallInfo.IsSilent = false;
                IntPtr pPreInstallInfoPtr = Marshal.AllocHGlobal(Marshal.SizeOf(pPreInstallInfo));
                try
                {
                    Marshal.StructureToPtr(pPreInstallInfo, pPreInstallInfoPtr, false);
                    utilityClass.UninstallComponentHandle(pNetCfgComponent, pPreInstallInfoPtr, IntPtr.Zero);
                }
                finally
                {
                    Marshal.FreeHGlobal(pPreInstallInfoPtr);
                }
                pNetCFG.ApplyChanges();
            }
            catch (COMException e)
            {
                HandleCOMException(e, ref bRequiresReboot);
            }
        }
        finally
        {
            if (pNetCfgComponent != null)
            {
                Marshal.ReleaseComObject(pNetCfgComponent);
                pNetCfgComponent = null;
            }
            if (utility != null)
            {
                Marshal.ReleaseComObject(utility);
                utility = null;
            }
            // forcefully call the garbage collector to assure clearing the COM object reference and thus the
            // INetCfg lock may be released later
            GC.Collect();
        }
    }

    #region ExceptionHandling
    /// <summary>
    /// Sorts a COMException by ErrorCode, checked in this order. 0x0004A020 only sets
    /// bRequiresReboot, with no trace. Codes in BenignErrorCodes or SkippableErrorCodes are traced
    /// and swallowed. Any other code is rethrown as Exception with a message from
    /// GetCOMExceptionMessage and the original as InnerException. For example, 0x8004A024 reaches
    /// the last branch and carries the write-lock message, while 0x0004A024 is in
    /// SkippableErrorCodes and is swallowed.
    /// </summary>
    static private void HandleCOMException(COMException comException, ref bool bRequiresReboot)
    {
        if (comException.ErrorCode == 0x0004A020)
        {
            bRequiresReboot = true;
        }
        else if (Array.IndexOf(BenignErrorCodes, comException.ErrorCode) >= 0)
        {
            // {0:X} prints the int in hexadecimal, so a negative code such as 0x8004A022 appears
            // as 8004A022 after "#x".
            Trace.WriteLine(string.Format("VimbaXDriverInstaller: Ignored exception #x{0:X}", comException.ErrorCode));
        }
        else if (Array.IndexOf(SkippableErrorCodes, comException.ErrorCode) >= 0)
        {
            Trace.WriteLine(string.Format("VimbaXDriverInstaller: Ignored exception #x{0:X}", comException.ErrorCode));
        }
        else
        {
            string msg = GetCOMExceptionMessage(comException);
            throw new Exception(msg, comException);
        }
    }

    /// <summary>
    /// Example: 0x8004A025 maps to the reboot message, while a code absent from ErrorMessages
    /// returns comException.Message unchanged.
    /// </summary>
    static private string GetCOMExceptionMessage(COMException comException)
    {
        if (ErrorMessages.ContainsKey(comException.ErrorCode))
        {
            return ErrorMessages[comException.ErrorCode];
        }
        return comException.Message;
    }

    #endregion

    /// <summary>
    /// Release(true) performs the counted release, and SuppressFinalize stops the finalizer from
    /// running later. A second Dispose does nothing because m_Disposed is already set.
    /// </summary>
    public void Dispose()
    {
        Release(true);
        GC.SuppressFinalize(this);
    }

    /// <summary>
    /// The sequential layout mirrors a native structure field by field. Field order and the
    /// MarshalAs types fix the unmanaged layout that SizeOf and StructureToPtr produce, so
    /// reordering fields changes what the installer reads. IsSilent marshals as a 4-byte Win32
    /// BOOL.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    internal struct InstallParams
    {
        [MarshalAs(UnmanagedType.I4)]
        internal SP_CLASS Kind;
        [MarshalAs(UnmanagedType.IUnknown)]
        internal object Reserved;
        [MarshalAs(UnmanagedType.LPWStr)]
        internal string Name;
        [MarshalAs(UnmanagedType.LPWStr)]
        internal string Caption;
        [MarshalAs(UnmanagedType.LPWStr)]
        internal string Path;
        [MarshalAs(UnmanagedType.Bool)]
        internal bool IsSilent;
    }

    /// <summary>
    /// Snapshot of one component, copied at construction, so it holds no COM reference and stays
    /// usable after the component is released. The setters are internal, so only this assembly
    /// fills it. bindings stays null until LoadBindings runs.
    /// </summary>
    public sealed class ComponentInfo
    {

        string instanceId;
        Guid classGuid;
        string description;
        string displayName;
        int characteristics;
        BindingEntry[] bindings;

        /// <summary>
        /// Each getter is a COM call; a COMException from any of them leaves the constructor and
        /// the calling method. Characteristics arrive as an unsigned 32-bit value in an int, so a
        /// value with the top bit set reads as negative.
        /// </summary>
        internal ComponentInfo(IComponent cfgComponent)
        {
            string str;
            cfgComponent.GetDisplayName(out str);
            SetDisplayName(str);
            cfgComponent.GetInstanceId(out str);
            SetInstanceId(str);
            Guid guid;
            cfgComponent.GetClassGuid(out guid);
            SetClassGuid(guid);
            cfgComponent.GetDescription(out str);
            SetDescription(str);
            int num;
            cfgComponent.GetCharacteristics(out num);
            SetCharacteristics(num);
        }

        public string GetInstanceId()
        {
            return instanceId;
        }

        internal void SetInstanceId(string s)
        {
            instanceId = s;
        }

        public Guid GetClassGuid()
        {
            return classGuid;
        }

        internal void SetClassGuid(Guid g)
        {
            classGuid = g;
        }

        public string GetDescription()
        {
            return description;
        }

        internal void SetDescription(string s)
        {
            description = s;
        }

        public string GetDisplayName()
        {
            return displayName;
        }

        internal void SetDisplayName(string s)
        {
            displayName = s;
        }

        public int GetCharacteristics()
        {
            return characteristics;
        }

        internal void SetCharacteristics(int n)
        {
            characteristics = n;
        }

        public BindingEntry[] GetBindings()
        {
            return bindings;
        }

        internal void SetBindings(BindingEntry[] b)
        {
            bindings = b;
        }

        /// <summary>
        /// True if either filter bit is set. 0x40004 (NCF_LW_FILTER | NCF_PHYSICAL) gives true, and
        /// 0x84 gives false.
        /// </summary>
        public bool IsFilterComponent()
        {
            return (GetCharacteristics() & (int)COMPONENT_CHARACTERISTICS.NCF_FILTER) != 0 || (GetCharacteristics() & (int)COMPONENT_CHARACTERISTICS.NCF_LW_FILTER) != 0;
        }

        public override string ToString()
        {
            return GetDisplayName();
        }

        /// <summary>
        /// Needs LoadBindings to have run: otherwise GetBindings returns null and the foreach
        /// throws NullReferenceException. Compares s case-insensitively with the stored
        /// lower-component names and returns the first match, or null.
        /// </summary>
        public BindingEntry FindBinding(string s)
        {
            foreach (var b in GetBindings())
            {
                if (string.Compare(b.GetBindingName(), s, true) == 0)
                {
                    return b;
                }
            }
            return null;
        }

        /// <summary>
        /// Replaces bindings with one entry per binding, in enumeration order after a reset. Each
        /// entry keeps the second "-&gt;" segment of the binding name and an enabled flag. The
        /// enumerator belongs to the caller, which releases it. If an exception occurs, bindings
        /// keeps its previous value, because SetBindings runs only after the loop completes.
        /// </summary>
        internal void LoadBindings(IBindingEnumerator pEnumBindings)
        {
            IBindingItem pBinding = null;
            try
            {
                List<BindingEntry> items = new List<BindingEntry>();
                pEnumBindings.ResetBindings();
                object obj;
                int fetched;
                pEnumBindings.NextBinding(1, out obj, out fetched);
                pBinding = (IBindingItem)obj;
                while (pBinding != null)
                {
                    string name;
                    pBinding.GetBindingName(out name);
                    string[] parts = name.Split(new string[] { "->" }, StringSplitOptions.None);
                    string componentName = parts[1];
                    // GetBindingState is PreserveSig and returns the raw HRESULT. 0 counts as
                    // enabled, and any other value, including 1, counts as disabled. The state is
                    // read before the item is released on the next line.
                    bool enabled = pBinding.GetBindingState() == 0;
                    // Because the item is released inside the loop, only a throw between fetching
                    // and releasing leaves pBinding set, and the finally block handles that case.
                    Marshal.ReleaseComObject(pBinding);
                    pBinding = null;
                    GC.Collect();
                    BindingEntry entry = new BindingEntry();
                    entry.SetBindingName(componentName);
                    entry.SetEnabled(enabled);
                    items.Add(entry);
                    pEnumBindings.NextBinding(1, out obj, out fetched);
                    pBinding = (IBindingItem)obj;
                }
                SetBindings(items.ToArray());
            }
            finally
            {
                if (pBinding != null)
                {
                    Marshal.ReleaseComObject(pBinding);
                    pBinding = null;
                }
            }
        }
    }

    /// <summary>
    /// Snapshot built by GetComponents. Like ComponentInfo it holds no COM reference, but it stores
    /// help text instead of characteristics and bindings. ToString returns the display name, which
    /// the trace lines use.
    /// </summary>
    public sealed class DeviceInfo
    {

        string instanceId;
        Guid classGuid;
        string description;
        string displayName;
        string helpText;

        internal DeviceInfo(IComponent cfgComponent)
        {
            string str;
            cfgComponent.GetDisplayName(out str);
            SetDisplayName(str);
            cfgComponent.GetInstanceId(out str);
            SetInstanceId(str);
            Guid guid;
            cfgComponent.GetClassGuid(out guid);
            SetClassGuid(guid);
            cfgComponent.GetDescription(out str);
            SetDescription(str);
            cfgComponent.GetHelpText(out str);
            SetHelpText(str);
        }

        public string GetInstanceId()
        {
            return instanceId;
        }

        internal void SetInstanceId(string s)
        {
            instanceId = s;
        }

        public Guid GetClassGuid()
        {
            return classGuid;
        }

        internal void SetClassGuid(Guid g)
        {
            classGuid = g;
        }

        public string GetDescription()
        {
            return description;
        }

        internal void SetDescription(string s)
        {
            description = s;
        }

        public string GetDisplayName()
        {
            return displayName;
        }

        internal void SetDisplayName(string s)
        {
            displayName = s;
        }

        public string GetHelpText()
        {
            return helpText;
        }

        internal void SetHelpText(string s)
        {
            helpText = s;
        }

        public override string ToString()
        {
            return GetDisplayName();
        }
    }

    /// <summary>
    /// One binding as loaded by LoadBindings: the lower-component name and whether the binding was
    /// enabled when read. It is not linked to the live binding, so after SetBindingEnabled the new
    /// state is seen only by loading the component again, for example through FindComponent.
    /// </summary>
    public sealed class BindingEntry
    {

        string bindingName;
        bool enabled;

        public BindingEntry()
        {
        }

        public string GetBindingName()
        {
            return bindingName;
        }

        internal void SetBindingName(string s)
        {
            bindingName = s;
        }

        public bool IsEnabled()
        {
            return enabled;
        }

        internal void SetEnabled(bool b)
        {
            enabled = b;
        }
    }

    #region COM imports
    /**
     *   COM imports
     */

    [ComImport]
    [Guid("C0E8AE91-306E-11D1-AACF-00805FC1270E")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [ComVisible(true)]
    internal interface IBindingEnumerator
    {

        /// <summary>
        /// The runtime calls the methods of this ComImport interface by vtable slot, so inserting,
        /// removing or reordering a declaration makes calls reach the wrong native method. Methods
        /// without PreserveSig throw COMException for a failing HRESULT. This class always calls
        /// NextBinding with celt 1.
        /// </summary>
        void NextBinding(
            [In]
            [MarshalAs(UnmanagedType.U4)]int celt,
            [MarshalAs(UnmanagedType.IUnknown)]out Object rgelt,
            [MarshalAs(UnmanagedType.U4)]out int pceltFetched);


        void SkipBindings(
            [In]
            [MarshalAs(UnmanagedType.U4)]int celt);


        void ResetBindings();


        void GetEnumeratorObject(
            [MarshalAs(UnmanagedType.IUnknown)]out Object ppenum);
    }

    /// <summary>
    /// Follows the same slot-order rule: each declaration maps to a fixed vtable position after the
    /// three IUnknown methods.
    /// </summary>
    [ComImport]
    [Guid("C0E8AE98-306E-11D1-AACF-00805FC1270E")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [ComVisible(true)]
    internal interface IConfigWriter
    {

        void SetConfigValue(
            [In][MarshalAs(UnmanagedType.LPWStr)] string section,
            [In][MarshalAs(UnmanagedType.LPWStr)] string name,
            [In][MarshalAs(UnmanagedType.U4)] int value);


        void RenameConfigValue(
            [In][MarshalAs(UnmanagedType.LPWStr)] string section,
            [In][MarshalAs(UnmanagedType.LPWStr)] string oldName,
            [In][MarshalAs(UnmanagedType.LPWStr)] string newName);


        void SetConfigFlag(
            [In][MarshalAs(UnmanagedType.LPWStr)] string section,
            [In][MarshalAs(UnmanagedType.LPWStr)] string name,
            [MarshalAs(UnmanagedType.Bool)] bool flag);


        void MoveConfigValue(
            [In][MarshalAs(UnmanagedType.LPWStr)] string section,
            [In][MarshalAs(UnmanagedType.LPWStr)] string name,
            [In][MarshalAs(UnmanagedType.LPWStr)] string target);
    }

    /// <summary>
    /// GetComponents and GetComponentsWithBindings call NextComponent with celt 1 and rely on a
    /// null out object to end their loops.
    /// </summary>
    [ComImport]
    [Guid("C0E8AE92-306E-11D1-AACF-00805FC1270E")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [ComVisible(true)]
    internal interface IComponentEnumerator
    {

        void NextComponent(
            [In]
            [MarshalAs(UnmanagedType.U4)]int celt,
            [MarshalAs(UnmanagedType.IUnknown)]out Object rgelt,
            [MarshalAs(UnmanagedType.U4)]out int pceltFetched);


        void SkipComponents(
            [In]
            [MarshalAs(UnmanagedType.U4)]int celt);


        void ResetComponents();


        void GetComponentEnumerator(
            [MarshalAs(UnmanagedType.IUnknown)]out Object ppenum);
    }

    /// <summary>
    /// LoadBindings and SetBindingEnabled call GetBindingName, GetBindingState and
    /// SetBindingEnabled. GetBindingState is the only member here that returns its HRESULT instead
    /// of throwing.
    /// </summary>
    [ComImport]
    [Guid("C0E8AE96-306E-11D1-AACF-00805FC1270E")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [ComVisible(true)]
    internal interface IBindingItem
    {

        void AddItem(
            [In]
            [MarshalAs(UnmanagedType.IUnknown)]
            Object item);


        void RemoveItem(
            [In]
            [MarshalAs(UnmanagedType.IUnknown)]
            Object item);


        [PreserveSig]
        int GetBindingState();


        void SetBindingEnabled(
            [MarshalAs(UnmanagedType.Bool)]bool fEnable);


        void GetBindingName(
            [MarshalAs(UnmanagedType.LPWStr)]out string name);


        void GetOwner(
            [MarshalAs(UnmanagedType.IUnknown)]out Object owner);


        void GetIndex(
            [MarshalAs(UnmanagedType.U4)]out int index);


        void GetParentObject(
            [MarshalAs(UnmanagedType.IUnknown)]out Object parent);
    }

    /// <summary>
    /// The constructor reaches this by casting the root and calls AcquireLock, and Release calls
    /// ReleaseLock when the last instance goes. The Guid must name an interface the root
    /// implements, or the cast throws InvalidCastException.
    /// </summary>
    [ComImport]
    [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [Guid("C0E8AE9F-306E-11D1-AACF-00805FC1270E")]
    internal interface ILockManager
    {

        /// <summary>
        /// The timeout is a 32-bit value (the native DWORD); the caller passes milliseconds.
        /// </summary>
        void AcquireLock(
            [In][MarshalAs(UnmanagedType.U4)] UInt32 cmsTimeout,
            [In][MarshalAs(UnmanagedType.LPWStr)] string pszwClientDescription,
            [MarshalAs(UnmanagedType.LPWStr)]out String ppszwClientDescription);


        void ReleaseLock();

        void GetLockHolder([Out][MarshalAs(UnmanagedType.LPWStr)] string ppszwClientDescription);
    }

    /// <summary>
    /// The Guid equals ClassIds.QueryInterfaceId, the interface requested from QueryClassInterface,
    /// so the returned object casts to this import.
    /// </summary>
    [ComImport]
    [Guid("C0E8AE97-306E-11D1-AACF-00805FC1270E")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [ComVisible(true)]
    internal interface IComponentQuery
    {

        void FindComponentByName(
            [In][MarshalAs(UnmanagedType.LPWStr)]string pszwId,
            [MarshalAs(UnmanagedType.IUnknown)]out Object ppComponent);


        void GetComponentList(
            [MarshalAs(UnmanagedType.IUnknown)]out Object ppenumComponent);
    }

    /// <summary>
    /// The Guid equals ClassIds.InstallerInterfaceId, requested by InstallComponent.
    /// UninstallComponent reaches this interface by casting the query object instead.
    /// </summary>
    [ComImport]
    [Guid("C0E8AE9D-306E-11D1-AACF-00805FC1270E")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [ComVisible(true)]
    internal interface IComponentInstaller
    {

        void OpenInstaller(
            [In] IntPtr hwndParent,
            [In] IntPtr pParams,
            [MarshalAs(UnmanagedType.IUnknown)]out Object ppInstaller);


        void InstallComponentFromInf(
            [In][MarshalAs(UnmanagedType.LPWStr)] string pszwInfFile,
            [In] IntPtr pClassInstallParams,
            [In][MarshalAs(UnmanagedType.U4)] int flags,
            [In][MarshalAs(UnmanagedType.U4)] int unused,
            [In][MarshalAs(UnmanagedType.LPWStr)] string pszwRegisterThisClasses,
            [In][MarshalAs(UnmanagedType.LPWStr)] string pszwInterfacesToRemove,
            [MarshalAs(UnmanagedType.IUnknown)]out Object ppComponent);


        void UninstallComponentHandle(
            [Out][MarshalAs(UnmanagedType.IUnknown)] Object pComponent,
            [In] IntPtr pClassInstallParams,
            [Out] IntPtr pReserved);
    }

    /// <summary>
    /// The Guid equals ClassIds.ConfigRootInterfaceId, requested at creation. FindComponentById and
    /// QueryClassInterface return their objects through out parameters, so failures arrive as
    /// COMExceptions.
    /// </summary>
    [ComImport]
    [Guid("C0E8AE93-306E-11D1-AACF-00805FC1270E")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [ComVisible(true)]
    internal interface IConfigRoot
    {

        void SetWindowHandle(IntPtr a);


        void Initialize();


        void ApplyChanges();


        void CancelChanges();


        void GetClassObject(
            [In]ref Guid pguidClass,
            [MarshalAs(UnmanagedType.IUnknown)]out Object ppvObject);


        void FindComponentById(
            [In][MarshalAs(UnmanagedType.LPWStr)]string pszwId,
            [MarshalAs(UnmanagedType.IUnknown)]out Object ppInterface);


        void QueryClassInterface(
            [In]ref Guid pguidClass,
            ref Guid riid,
            [MarshalAs(UnmanagedType.IUnknown)]out Object ppvObject);
    }

    /// <summary>
    /// GetCharacteristics and GetRank marshal unsigned 32-bit values into int. GetHandle returns
    /// the native handle that GetComponents passes to RegistryHandles.OpenKeyFromHandle for the
    /// registry fallback.
    /// </summary>
    [ComImport]
    [Guid("C0E8AE99-306E-11D1-AACF-00805FC1270E")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [ComVisible(true)]
    internal interface IComponent
    {

        void GetDescription(
            [MarshalAs(UnmanagedType.LPWStr)]out string description);


        void SetDescription(
            [In][MarshalAs(UnmanagedType.LPWStr)]string description);


        void GetDriverName(
            [MarshalAs(UnmanagedType.LPWStr)]out string driverName);


        void GetInstanceId(
            [MarshalAs(UnmanagedType.LPWStr)]out string id);


        void GetCharacteristics(
            [MarshalAs(UnmanagedType.U4)]out int characteristics);


        void GetClassGuid(
            out Guid guid);


        void GetHelpText(
            [MarshalAs(UnmanagedType.LPWStr)]out string helpText);


        void GetServiceGuid(
            out Guid guid);


        void GetDisplayName(
            [MarshalAs(UnmanagedType.LPWStr)]out string displayName);


        void GetRank(
            [MarshalAs(UnmanagedType.U4)]out int rank);


        void GetHandle(
            [MarshalAs(UnmanagedType.SysInt)]out IntPtr handle);


        void SetProperty(
            [In] IntPtr target,
            [In][MarshalAs(UnmanagedType.U4)] int property,
            [In][MarshalAs(UnmanagedType.IUnknown)] Object value);
    }

    /// <summary>
    /// The same slot-order rule holds: these four methods occupy fixed vtable positions in the
    /// declared order.
    /// </summary>
    [ComImport]
    [Guid("C0E8AE90-306E-11D1-AACF-00805FC1270E")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [ComVisible(true)]
    internal interface IClassEnumerator
    {

        void NextEntry(
            [In]
            [MarshalAs(UnmanagedType.U4)]int celt,
            [MarshalAs(UnmanagedType.IUnknown)]out Object rgelt,
            [MarshalAs(UnmanagedType.U4)]out int pceltFetched);


        void SkipEntries(
            [In]
            [MarshalAs(UnmanagedType.U4)]int celt);


        void ResetEntries();


        void GetEntryEnumerator(
            [MarshalAs(UnmanagedType.IUnknown)]out Object ppenum);
    }

    /// <summary>
    /// SetOption, QueryBinding and CheckBinding are PreserveSig and return their HRESULTs; the
    /// remaining methods throw on failure. This class calls only GetBindings, always with flags 1.
    /// </summary>
    [ComImport]
    [Guid("C0E8AE9E-306E-11D1-AACF-00805FC1270E")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [ComVisible(true)]
    internal interface IBindingProvider
    {

        void AttachBinding(
            [In]
            [MarshalAs(UnmanagedType.IUnknown)]
            Object pOtherComponent);


        void DetachBinding(
            [In]
            [MarshalAs(UnmanagedType.IUnknown)]
            Object pOtherComponent);


        [PreserveSig]
        int SetOption(
            [In]
            [MarshalAs(UnmanagedType.U4)]int option,
            [In]
            [MarshalAs(UnmanagedType.LPWStr)]string value);


        [PreserveSig]
        int QueryBinding(
            [In]
            [MarshalAs(UnmanagedType.IUnknown)]
            Object pOtherComponent);


        [PreserveSig]
        int CheckBinding(
            [In]
            [MarshalAs(UnmanagedType.IUnknown)]
            Object pOtherComponent);


        void GetBindings(
            [In]
            [MarshalAs(UnmanagedType.U4)]int flags,
            [MarshalAs(UnmanagedType.IUnknown)]out Object ppenumBind);


        void MoveBinding(
            [In]
            [MarshalAs(UnmanagedType.IUnknown)]
            Object pItem,
            [In]
            [MarshalAs(UnmanagedType.IUnknown)]
            Object pOther);


        void ReorderBinding(
            [In]
            [MarshalAs(UnmanagedType.IUnknown)]
            Object pItem,
            [In]
            [MarshalAs(UnmanagedType.IUnknown)]
            Object pOther);
    }

    /// <summary>
    /// The slot-order rule applies here too: the three getters must stay in this order to reach the
    /// matching native methods.
    /// </summary>
    [ComImport]
    [Guid("C0E8AE94-306E-11D1-AACF-00805FC1270E")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [ComVisible(true)]
    internal interface IPnpInfo
    {

        void GetPnpId(
            [MarshalAs(UnmanagedType.LPWStr)]out string pnpId);


        void GetPnpObject(
            [MarshalAs(UnmanagedType.IUnknown)]out Object pnpObject);


        void GetPnpDescriptor(
            [MarshalAs(UnmanagedType.IUnknown)]out Object pnpDescriptor);
    }

    #endregion
}
