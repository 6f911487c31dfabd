/*
 * Holds the packages found for three fixed providers and the components built from them, each
 * keyed by provider id, and notifies subscribers when a rediscovery starts and ends. Refresh
 * clears both maps and loads each provider's packages. It then builds each provider's components
 * from those packages, writes both to Trace, and always sets the status back to None. Each status
 * change invokes the change handlers. The query methods flatten or search the maps, and the
 * package searches walk the package tree depth first. A static id-to-name table is shared by all
 * instances and feeds the trace output.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text.RegularExpressions;

/// <summary>
/// Keeps the components and packages that were discovered for the known providers.
/// </summary>
public sealed class ComponentCatalog2
{
    /// <summary>
    /// Changed only through the compare-and-swap loops below, and read once per notification in
    /// SetStatus.
    /// </summary>
    EventHandler m_changeEvent;
    /// <summary>
    /// Discovering while Refresh runs, None otherwise.
    /// </summary>
    RefreshState m_status;

    /// <summary>
    /// Refresh gives this map one entry per provider, built from the arrays in m_packages, so after
    /// a completed refresh both maps have the same keys.
    /// </summary>
    Dictionary<Guid, Component[]> m_devices = new Dictionary<Guid, Component[]>();
    Dictionary<Guid, PackageNode[]> m_packages = new Dictionary<Guid, PackageNode[]>();

    //Collection of friendly names for the known ids.
    static Dictionary<Guid, string> s_friendlyNames = new Dictionary<Guid, string>();

    /// <summary>
    /// Add the change event handler.
    /// </summary>
    /// <param name="action">The event handler.</param>
    public void AddChangedHandler(EventHandler action)
    {
        EventHandler OldHandler;
        EventHandler CurrentHandler;
        EventHandler NewHandler;

        // The new list is built from the value just read, and CompareExchange stores it only if
        // the field still holds that value. If another thread changed the field meanwhile, the
        // call returns the newer list and the loop retries with it, so no concurrent add or remove
        // is lost.
        OldHandler = this.m_changeEvent;
        do
        {
            CurrentHandler = OldHandler;
            NewHandler = (EventHandler)Delegate.Combine(CurrentHandler, action);
            OldHandler = System.Threading.Interlocked.CompareExchange(ref this.m_changeEvent, NewHandler, CurrentHandler);
        } while ((OldHandler != CurrentHandler));
    }

    /// <summary>
    /// Remove the change event handler.
    /// </summary>
    /// <param name="action">The event handler.</param>
    public void RemoveChangedHandler(EventHandler action)
    {
        EventHandler OldHandler;
        EventHandler CurrentHandler;
        EventHandler NewHandler;

        // Same retry loop as AddChangedHandler; Delegate.Remove leaves the list unchanged when
        // action is not in it, and gives null once the last handler is removed.
        OldHandler = this.m_changeEvent;
        do
        {
            CurrentHandler = OldHandler;
            NewHandler = (EventHandler)Delegate.Remove(CurrentHandler, action);
            OldHandler = System.Threading.Interlocked.CompareExchange(ref this.m_changeEvent, NewHandler, CurrentHandler);
        } while ((OldHandler != CurrentHandler));
    }

    /// <summary>
    /// Get the current refresh state.
    /// </summary>
    public RefreshState GetStatus()
    {
        return m_status;
    }

    /// <summary>
    /// Sets the current refresh state.
    /// </summary>
    /// <param name="value">The new state.</param>
    void SetStatus(RefreshState value)
    {
        // The status is stored before any handler runs, so a handler that calls GetStatus sees the
        // new value.
        m_status = value;

        // The handler list is read once, so a handler removed meanwhile cannot leave a null to
        // call; one removed after the read is still invoked.
        EventHandler changeEvent = m_changeEvent;
        if ((changeEvent != null))
        {
            changeEvent(this, EventArgs.Empty);
        }
    }

    #region public method

    /// <summary>
    /// Returns a copy of the discovered components per provider.
    /// </summary>
    public EntryMap<Guid, Component[]> GetDevices()
    {
        return new EntryMap<Guid, Component[]>(m_devices);
    }

    /// <summary>
    /// Returns all discovered components.
    /// </summary>
    public Component[] GetAllDevices()
    {
        // The arrays are appended in the dictionary's enumeration order; each entry must be a
        // non-null array, since AddRange throws on null.
        List<Component> components = new List<Component>();

        foreach (Component[] entries in m_devices.Values)
        {
            components.AddRange(entries);
        }

        return components.ToArray();
    }

    /// <summary>
    /// Returns a copy of the discovered packages per provider.
    /// </summary>
    public EntryMap<Guid, PackageNode[]> GetPackages()
    {
        return new EntryMap<Guid, PackageNode[]>(m_packages);
    }

    /// <summary>
    /// Returns all discovered packages without duplicates.
    /// </summary>
    public PackageNode[] GetAllPackages()
    {
        List<PackageNode> items = new List<PackageNode>();

        // Contains uses Equals, so a package listed for several providers is kept once, at its
        // first position. For example, lists [p1, p2] and [p2, p3] give [p1, p2, p3].
        foreach (PackageNode[] item in m_packages.Values)
        {
            foreach (PackageNode package in item)
            {
                if (!items.Contains(package))
                {
                    items.Add(package);
                }
            }
        }

        return items.ToArray();
    }

    public int CountDevices()
    {
        int count = 0;
        // Sums the array lengths of all providers; a provider mapped to a null array would throw
        // here.
        foreach (Component[] item in m_devices.Values)
        {
            count += item.Length;
        }

        return count;
    }

    public static Guid[] GetRegisteredIds()
    {
        // Lists only the ids that were given a name through SetFriendlyName, not the ids that
        // Refresh fills.
        return new List<Guid>(s_friendlyNames.Keys).ToArray();
    }

    /// <summary>
    /// Discovers the packages and components of the known providers again.
    /// </summary>
    public void Refresh()
    {
        // Handlers are notified here and again in the finally block, so each Refresh produces two
        // notifications, the last one with None even when loading throws.
        SetStatus(RefreshState.Discovering);

        try
        {
            // clear the packages previously discovered.
            m_packages.Clear();
            // All three providers' packages are loaded before any components are built, because
            // each CreateComponents call reads that provider's entry from m_packages.
            m_packages[MachineRegistration.ClassId] = ComponentLoader.LoadPackages(MachineRegistration.ClassId);
            m_packages[RegisteredProvider.ProviderId] = ComponentLoader.LoadPackages(RegisteredProvider.ProviderId);
            m_packages[ToolIds.NetClassId] = ComponentLoader.LoadPackages(ToolIds.NetClassId);

            // create the components for the discovered packages.
            m_devices.Clear();
            // Both maps were cleared first, so if a load or build throws, they keep only the
            // providers handled before the failure.
            m_devices[MachineRegistration.ClassId] = ComponentFactory.CreateComponents(MachineRegistration.ClassId, m_packages[MachineRegistration.ClassId]);
            m_devices[RegisteredProvider.ProviderId] = ComponentFactory.CreateComponents(RegisteredProvider.ProviderId, m_packages[RegisteredProvider.ProviderId]);
            m_devices[ToolIds.NetClassId] = ComponentFactory.CreateComponents(ToolIds.NetClassId, m_packages[ToolIds.NetClassId]);

            // The dump is framed by two fixed string-table messages and runs inside the try block,
            // so a failure while printing still resets the status.
            Trace.WriteLine(StringTable.GetString(289377910));
            PrintPackages();
            PrintComponents();
            Trace.WriteLine(StringTable.GetString(289377929));
        }
        finally
        {
            SetStatus(RefreshState.None);
        }
    }

    public PackageNode FindById(Guid id, bool recursive)
    {
        // Searches the de-duplicated list that is rebuilt on each call, so a package shared by
        // providers is visited once.
        return FindById(GetAllPackages(), id, recursive);
    }

    public PackageNode FindByName(string name, Version version, bool recursive)
    {
        return FindByName(GetAllPackages(), name, version, recursive);
    }

    public int GetDeviceCount(Guid id)
    {
        // GetDevices builds a new copy on each call; an id that is missing or mapped to
        // null counts as zero.
        if (GetDevices().ContainsKey(id) && GetDevices()[id] != null)
        {
            return GetDevices()[id].Length;
        }

        return 0;
    }

    /// <summary>
    /// Compares two components by their version text.
    /// </summary>
    public static int CompareDevices(Component first, Component second)
    {
        // Null components sort before non-null ones, then null version strings before non-null
        // ones; two nulls compare as equal.
        if (first == null && second == null) return 0;
        if (first == null) return -1;
        if (second == null) return 1;

        if (first.GetVersionString() == null && second.GetVersionString() == null) return 0;
        if (first.GetVersionString() == null) return -1;
        if (second.GetVersionString() == null) return 1;

        // The pattern and its three group names come from the string table. When both version
        // strings match, they are compared numerically by the first, second and third group in
        // that order, and only the sign of the result matters.
        Regex regex = new Regex(StringTable.GetString(289377978));
        Match firstMatch = regex.Match(first.GetVersionString());
        Match secondMatch = regex.Match(second.GetVersionString());

        if (firstMatch.Success && secondMatch.Success)
        {
            int firstMajor = Convert.ToInt32(firstMatch.Groups[StringTable.GetString(289378035)].Value);
            int firstMinor = Convert.ToInt32(firstMatch.Groups[StringTable.GetString(289378107)].Value);
            int firstBuild = Convert.ToInt32(firstMatch.Groups[StringTable.GetString(289378021)].Value);
            int secondMajor = Convert.ToInt32(secondMatch.Groups[StringTable.GetString(289378035)].Value);
            int secondMinor = Convert.ToInt32(secondMatch.Groups[StringTable.GetString(289378107)].Value);
            int secondBuild = Convert.ToInt32(secondMatch.Groups[StringTable.GetString(289378021)].Value);

            // Example: parsed parts 2, 10, 3 against 2, 9, 7 have equal first parts, then 10 − 9 =
            // 1, so the first component sorts after the second and the third parts are never
            // looked at. The signature fits Comparison<Component>, so the method can be passed to
            // List.Sort.
            if (firstMajor != secondMajor)
            {
                return firstMajor - secondMajor;
            }

            if (firstMinor != secondMinor)
            {
                return firstMinor - secondMinor;
            }

            return firstBuild - secondBuild;
        }

        // If either string fails to match, the two texts are compared as text with the current
        // culture, so "10" sorts before "9".
        return first.GetVersionString().CompareTo(second.GetVersionString());
    }

    /// <summary>
    /// Returns the components whose package is not compatible with the given package.
    /// </summary>
    public static List<Component> FilterIncompatible(Component[] components, DependencyResolver resolver, PackageNode target)
    {
        List<Component> incompatible = new List<Component>();

        // A component's package comes from the resolver's reference when there is one, otherwise
        // from its owner file. A component with neither is never reported, and a null resolver
        // simply skips the first source.
        foreach (Component component in components)
        {
            ResolvedReference reference;
            if (resolver == null)
            {
                reference = null;
            }
            else
            {
                reference = resolver.FindByDevice(component);
            }

            PackageNode package;
            if (reference != null)
            {
                package = reference.getPackage();
            }
            else if (component.GetOwner() != null)
            {
                package = component.GetOwner().Package();
            }
            else
            {
                package = null;
            }

            // Only a found package that reports itself incompatible with target adds the
            // component; the input order is kept.
            if (package != null && !package.IsCompatibleWith(target))
            {
                incompatible.Add(component);
            }
        }

        return incompatible;
    }

    public static void SetFriendlyName(Guid id, string name)
    {
        // The table is static, so names are shared by every catalog; setting an id again replaces
        // its name.
        s_friendlyNames[id] = name;
    }

    public static string GetFriendlyName(Guid id)
    {
        // An unknown id gives null rather than an exception.
        if (s_friendlyNames.ContainsKey(id))
        {
            return s_friendlyNames[id];
        }

        return null;
    }
    #endregion

    #region private method
    /// <summary>
    /// Searches depth first, checking each node before its children. A node matches when its name
    /// equals name and its version equals version; a null node version matches only a null
    /// argument. The first match ends the search at every level.
    /// </summary>
    PackageNode FindByName(PackageNode[] nodes, string name, Version version, bool recursive)
    {
        PackageNode result = null;

        foreach (PackageNode node in nodes)
        {
            if (node.GetName() == name)
            {
                if (node.GetVersion() == null)
                {
                    if (version == null)
                    {
                        result = node;
                    }
                }
                else if (node.GetVersion().Equals(version))
                {
                    result = node;
                }
            }

            // Children are searched only when the node itself did not match and recursive is set;
            // otherwise only the given level is checked.
            if (result == null && recursive)
            {
                result = FindByName(node.GetChildren(), name, version, recursive);
            }

            if (result != null)
            {
                break;
            }
        }

        return result;
    }

    /// <summary>
    /// Only ProductDriver nodes carry a guid to compare. Other nodes are never returned, but their
    /// children are still searched when recursive is set.
    /// </summary>
    PackageNode FindById(PackageNode[] nodes, Guid id, bool recursive)
    {
        PackageNode result = null;

        foreach (PackageNode node in nodes)
        {
            ProductDriver driver = node as ProductDriver;
            if (driver != null && driver.GetGuid() == id)
            {
                result = node;
            }

            if (result == null && recursive)
            {
                result = FindById(node.GetChildren(), id, recursive);
            }

            if (result != null)
            {
                break;
            }
        }

        return result;
    }

    /// <summary>
    /// Print all discovered packages in the Trace.
    /// </summary>
    void PrintPackages()
    {
        // Each Indent is paired with an Unindent in a finally block, so Trace indentation stays
        // balanced when a getter throws.
        foreach (PackageNode package in GetAllPackages())
        {
            Trace.WriteLine(String.Format(StringTable.GetString(289374484), package));
            Trace.Indent();

            try
            {
                Trace.WriteLine(String.Format(StringTable.GetString(289374465), package.GetFileDate()));
                Trace.WriteLine(String.Format(StringTable.GetString(289374502), package.GetBuildDate()));
                Trace.WriteLine(String.Format(StringTable.GetString(289374555), package.GetDescription()));

                foreach (ComClassInfo file in package.GetFiles())
                {
                    Trace.WriteLine(String.Format(StringTable.GetString(289374584), file));
                    Trace.Indent();

                    try
                    {
                        // GetFriendlyName gives null for an id without a name, and String.Format
                        // writes that as empty text.
                        Trace.WriteLine(String.Format(StringTable.GetString(289374613), file.Id(), GetFriendlyName(file.Id())));
                        Trace.WriteLine(String.Format(StringTable.GetString(289374640), file.Key()));
                    }
                    finally
                    {
                        Trace.Unindent();
                    }
                }
            }
            finally
            {
                Trace.Unindent();
            }
        }
    }

    /// <summary>
    /// Print all discovered components in the Trace.
    /// </summary>
    void PrintComponents()
    {
        foreach (Guid providerId in m_devices.Keys)
        {
            string providerName;
            // The provider name is chosen by id; any other id falls back to a fixed string-table
            // text.
            if (providerId == RegisteredProvider.ProviderId)
            {
                providerName = RegisteredProvider.ProviderName;
            }
            else if (providerId == MachineRegistration.ClassId)
            {
                providerName = MachineRegistration.DisplayName;
            }
            else if (providerId == ToolIds.NetClassId)
            {
                providerName = StringTable.GetString(289374677);
            }
            else
            {
                providerName = StringTable.GetString(289377544);
            }

            Component[] components = m_devices[providerId];

            // A null or empty provider gets a single unindented line, and the machine registration
            // summary below is skipped for it.
            if (components == null || components.Length == 0)
            {
                Trace.WriteLine(String.Format(StringTable.GetString(289374687), providerName, providerId));
                continue;
            }

            Trace.WriteLine(String.Format(StringTable.GetString(289374237), providerName, providerId));
            Trace.Indent();

            try
            {
                foreach (Component component in components)
                {
                    Trace.WriteLine(String.Format(StringTable.GetString(289374250), component.GetDisplayName()));
                    Trace.Indent();

                    try
                    {
                        Trace.WriteLine(String.Format(StringTable.GetString(289374279), component.GetId()));
                        Trace.WriteLine(String.Format(StringTable.GetString(289374308), component.GetVersionString()));
                        Trace.WriteLine(String.Format(StringTable.GetString(289374361), component.GetDescription()));

                        // The owner file is printed, then its package, and for a ProductDriver
                        // package also its guid. A missing owner or package prints a fixed message
                        // instead, and a null version prints a fixed string-table text.
                        ComClassInfo driverFile = component.GetOwner();

                        if (driverFile == null)
                        {
                            Trace.WriteLine(String.Format(StringTable.GetString(289374398)));
                        }
                        else
                        {
                            Trace.WriteLine(String.Format(StringTable.GetString(289374431), driverFile.Name(), driverFile.Version() == null ? StringTable.GetString(289377544) : driverFile.Version().ToString()));
                            Trace.WriteLine(String.Format(StringTable.GetString(289374640), driverFile.Key()));

                            PackageNode package = driverFile.Package();

                            if (package == null)
                            {
                                Trace.WriteLine(String.Format(StringTable.GetString(289374458)));
                            }
                            else
                            {
                                Trace.WriteLine(String.Format(StringTable.GetString(289375003), package.GetName(), package.GetVersion() == null ? StringTable.GetString(289377544) : package.GetVersion().ToString()));
                                Trace.WriteLine(String.Format(StringTable.GetString(289374555), package.GetDescription()));

                                ProductDriver driver = package as ProductDriver;
                                if (driver != null)
                                {
                                    Trace.WriteLine(String.Format(StringTable.GetString(289375014), driver.GetGuid()));
                                }
                            }
                        }
                    }
                    finally
                    {
                        Trace.Unindent();
                    }
                }

                // Written once after the components, and only for the machine registration
                // provider when it has components.
                if (providerId == MachineRegistration.ClassId)
                {
                    Trace.WriteLine(String.Format(StringTable.GetString(289375067), MachineRegistration.GetFilterCount(), MachineRegistration.ReadFilterLimit()));

                    if (MachineRegistration.GetContext() != null && MachineRegistration.GetContext().GetProduct() != null)
                    {
                        Trace.WriteLine(String.Format(StringTable.GetString(289375127), MachineRegistration.GetContext().GetProduct().GetName()));
                    }
                    else
                    {
                        Trace.WriteLine(StringTable.GetString(289375144));
                    }
                }
            }
            finally
            {
                Trace.Unindent();
            }
        }
    }
    #endregion
}
