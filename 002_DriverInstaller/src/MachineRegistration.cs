/*
 * Finds the network adapters registered under ClassId and turns each one into a registration that
 * carries command line arguments and, when the filter binding is enabled, the driver's class info.
 * ResolveFromItems calls CollectRegistrations, which does three things in order: it looks up the
 * installed driver in the catalog and stores it in the static context with the class info matched
 * from the package items, counts the filter components, and then pairs each registry entry with a
 * network service device and the filter's binding. The context and the filter count are static,
 * shared by all instances and replaced on every collection. ReadFilterLimit and WriteFilterLimit
 * read and edit one registry value, apart from this scan.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;

public sealed class MachineRegistration : ProviderBase
{
    #region Public class attributes

    /// <summary>
    /// Used as the base id of every registration, to look up files in the package items, to open
    /// the registry entries, and as the id of the placeholder class info.
    /// </summary>
    public static readonly System.Guid ClassId = new System.Guid( "124D7A97-C5A4-40cf-A42D-DA50CBA383BE" );
    public static readonly System.Guid InterfaceId = new System.Guid( "0A843AEE-EB3F-4ee4-92B2-46CF1D519915" );
    /// <summary>
    /// Registered as the friendly name of ClassId by the static constructor.
    /// </summary>
    public static readonly string DisplayName = "VimbaXGigETL.cti";
    /// <summary>
    /// Returned by ReadFilterLimit when the key exists but holds no value.
    /// </summary>
    public static readonly int DefaultFilterLimit = 9999;

    #endregion

    #region Private class attributes

    /// <summary>
    /// Reset to zero at the start of each adapter scan, then raised once for each component that
    /// reports itself as a filter component.
    /// </summary>
    private static int m_filterCount;
    /// <summary>
    /// Holds the result of the last CollectRegistrations: null before the first call and whenever
    /// no driver was found.
    /// </summary>
    private static RegistrationContext m_context;

    #endregion


    #region Static

    /// <summary>
    /// Runs once, before the first use of the class, so the friendly name is set and the context is
    /// null before any scan.
    /// </summary>
    static MachineRegistration()
    {
        ComponentCatalog2.SetFriendlyName( ClassId, DisplayName );

        SetContext( null );
    }
    #endregion

    #region Construction

    /// <summary>
    /// The class is sealed and this constructor is protected, so instances are only created inside
    /// the class, in CollectRegistrations.
    /// </summary>
    protected MachineRegistration()
        : base( ClassId )
    {
    }

    #endregion

    #region ProviderBase

    [global::System.Runtime.CompilerServices.SpecialName]
    public override string Title()
    {
        return "VimbaXGigETL.cti";
    }

    [global::System.Runtime.CompilerServices.SpecialName]
    public override string Summary()
    {
        return "ObtaTec GigE Transport Layer";
    }

    public static int GetFilterCount()
    {
        return m_filterCount;
    }

    private static void SetFilterCount( int filterCount )
    {
        m_filterCount = filterCount;
    }

    /// <summary>
    /// The stored value is unboxed straight to int, so it has to be stored as a 32-bit integer.
    /// </summary>
    public static int ReadFilterLimit()
    {
        using ( Microsoft.Win32.RegistryKey key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey( @"Software\MozillaPlugins\@obtatec.com/AVT GigE;version=1.0" ) )
        {
            if ( key != null )
            {
                return (int)key.GetValue( "HeartbeatTimeout", DefaultFilterLimit );
            }
            else
            {
                // -1 means the key itself is missing, distinct from a missing value, which yields
                // DefaultFilterLimit.
                return -1;
            }
        }
    }

    public static void WriteFilterLimit( int filterLimit )
    {
        using ( Microsoft.Win32.RegistryKey key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey( @"Software\MozillaPlugins\@obtatec.com/AVT GigE;version=1.0", true ) )
        {
            if ( key != null )
            {
                // A value of -1 stands for "absent", so this method only overwrites an existing
                // value and never creates one; a stored -1 is also left untouched.
                if ( (int)key.GetValue( "HeartbeatTimeout", -1 ) != -1 )
                {
                    key.SetValue( "HeartbeatTimeout", filterLimit );
                    Trace.WriteLine( string.Format( "AVT GigE key HeartbeatTimeOut with {0} found, edited", filterLimit ) );
                }
            }
            else
            {
                Trace.WriteLine( "AVT GigE key HeartbeatTimeout not found!" );
                return;
            }
        }
    }

    /// <summary>
    /// Gives the driver context left by the most recent scan, which callers read after
    /// ResolveFromItems.
    /// </summary>
    public static RegistrationContext GetContext()
    {
        return m_context;
    }

    private static void SetContext( RegistrationContext context )
    {
        m_context = context;
    }

    #endregion

    #region Public Methods

    /// <summary>
    /// Gets all registrations for the given package items
    /// </summary>
    /// <param name="p_aItems"></param>
    /// <returns></returns>
    public static MachineRegistration[] ResolveFromItems( PackageNode[] p_aItems )
    {
        // Errors are written to the trace and not thrown, so a failed scan yields whatever was
        // collected before the failure, possibly an empty array.
        List<MachineRegistration> aRegistrations = CollectRegistrations( p_aItems );
        return aRegistrations.ToArray();
    }

    /// <summary>
    /// Gets a list of all registrations
    /// </summary>
    /// <param name="p_aItems"></param>
    /// <returns></returns>
    private static List<MachineRegistration> CollectRegistrations( PackageNode[] p_aItems )
    {
        List<MachineRegistration> aRegistrations = new List<MachineRegistration>();

        try
        {
            // A second match throws; the outer catch traces it, an empty list is returned, and the
            // context keeps its earlier value.
            ComponentCatalog.ComponentInfo[] aVersionInfo = ComponentCatalog.FindTransportLayers( "VimbaGigETL.cti" );
            if ( aVersionInfo.Length > 1 )
            {
                throw new Exception( string.Format( "Found drivers: {0} have more than one version!", "VimbaGigETL.cti" ) );
            }

            // get driver info
            if ( aVersionInfo.Length > 0 )
            {
                // A new context is created on every scan, so its class info starts as null; the
                // check after the loop depends on that to tell whether a match was found.
                SetContext( new RegistrationContext() );
                GetContext().SetProduct( aVersionInfo[ 0 ] );
                Trace.WriteLine( string.Format( "Found driver: {0} with version: {1}", Path.GetFileName( GetContext().GetProduct().GetPath() ), GetContext().GetProduct().GetVersion().ToString() ) );

                // check if current driver is present in the package items
                foreach ( PackageNode oItem in p_aItems )
                {
                    // A package item matches only when its file name equals the driver's file
                    // name, ignoring case, and its version is equal too; the first match wins.
                    ComClassInfo oClassInfo = oItem.FindFileById( ClassId );
                    if ( oClassInfo != null )
                    {
                        Trace.WriteLine( string.Format( "Found transport: {0} with version: {1}", oClassInfo.Name(), oClassInfo.Version().ToString() ) );

                        if ( String.Compare( oClassInfo.Name(), Path.GetFileName( GetContext().GetProduct().GetPath() ), true ) == 0 && oClassInfo.Version() == GetContext().GetProduct().GetVersion() )
                        {
                            GetContext().SetClassInfo( oClassInfo );
                            break;
                        }
                    }
                }
                // if it is not yet listed, create a dummy entry
                if ( GetContext().GetClassInfo() == null )
                {
                    // The placeholder is built from the product's name and version, so an adapter
                    // with an enabled binding still gets a non-null owner.
                    GetContext().SetClassInfo( new ComClassInfo( ClassId, GetContext().GetProduct().GetName(), null, GetContext().GetProduct().GetVersion(), null ) );
                    Trace.WriteLine( string.Format( "Driver not found in trasport layers retrived from vimba! Wrong version?: {0} ({1}) with version: {2}", "VimbaGigETL.cti", GetContext().GetProduct().GetPath(), GetContext().GetProduct().GetVersion() ) );
                }
                else
                {
                    Trace.WriteLine( string.Format( "Driver {0} ({1}, version {2}) matched transport layer {3}", "VimbaGigETL.cti", GetContext().GetProduct().GetPath(), GetContext().GetProduct().GetVersion(), GetContext().GetClassInfo() ) );
                }
            }
            else
            {
                // With no driver the context is null; the scan continues, and adapters with an
                // enabled filter binding are then added without a bound class info.
                SetContext( null );
                Trace.WriteLine( string.Format( "Driver {0} not found!", "VimbaGigETL.cti" ) );
            }

            DriverFileHelper.RegistryEntry[] aEntries;
            // The helper only lists devices that are present, across all classes, and is disposed
            // as soon as the entries are read.
            using ( DriverFileHelper oFileHelper = new DriverFileHelper( ClassId, DriverFileHelper.DIGCF_PRESENT | DriverFileHelper.DIGCF_ALLCLASSES ) )
            {
                aEntries = oFileHelper.GetEntries();
            }

            ComponentConfigurator.DeviceInfo[] aDevices;
            ComponentConfigurator.ComponentInfo[] aComponents;
            // Both the device list and the components with their bindings are read before the
            // configurator is disposed, since the loops below use them afterwards.
            using ( ComponentConfigurator oConfigurator = new ComponentConfigurator( "NetService", false ) )
            {
                aDevices = oConfigurator.GetComponents();
                aComponents = oConfigurator.GetComponentsWithBindings();
            }

            // The filter is the first component whose instance id equals FilterComponentId,
            // ignoring case. The count covers every component that reports itself as a filter,
            // whether or not it matches; two such components give a count of 2.
            ComponentConfigurator.ComponentInfo oFilter = null;
            SetFilterCount( 0 );
            foreach ( ComponentConfigurator.ComponentInfo oComponent in aComponents )
            {
                if ( String.Compare( oComponent.GetInstanceId(), DriverInstallTask.FilterComponentId, true ) == 0 )
                {
                    if ( oFilter == null )
                    {
                        oFilter = oComponent;
                    }
                    else
                    {
                        Trace.WriteLine( string.Format( "Filter component {0} found more than once, ignored", oComponent.GetDescription() ) );
                    }
                }
                if ( oComponent.IsFilterComponent() )
                {
                    SetFilterCount( GetFilterCount() + 1 );
                }
            }

            foreach ( DriverFileHelper.RegistryEntry oEntry in aEntries )
            {
                // Each entry has its own try, so a failing adapter is traced and skipped while the
                // rest are still read.
                try
                {
                    ComponentConfigurator.DeviceInfo oDevice = null;
                    foreach ( ComponentConfigurator.DeviceInfo oCandidate in aDevices )
                    {
                        // An entry is paired with the first device whose help text equals the
                        // entry's name, ignoring case.
                        if ( String.Compare( oEntry.GetName(), oCandidate.GetHelpText(), true ) == 0 )
                        {
                            oDevice = oCandidate;
                            break;
                        }
                    }
                    if ( oDevice == null )
                    {
                        Trace.WriteLine( string.Format( "No adapter found for {0} ({1})", oEntry, oEntry.GetName() ) );
                        continue;
                    }
                    // This check is case-sensitive, so help text beginning with "virtual" in lower
                    // case is not skipped.
                    if ( oDevice.GetHelpText().StartsWith( "Virtual" ) )
                    {
                        Trace.WriteLine( string.Format( "Adapter {0} ({1}) skipped", oEntry, oEntry.GetName() ) );
                        continue;
                    }

                    MachineRegistration oRegistration = new MachineRegistration();
                    // The entry is loaded first, then the arguments are built from the device's
                    // class GUID, which is matched against the interface ids.
                    oRegistration.LoadEntry( oEntry );
                    oRegistration.SetNetworkArguments( oDevice.GetClassGuid() );
                    // With no filter component, every adapter is added without checking any
                    // binding and without an owner.
                    if ( oFilter != null )
                    {
                        ComponentConfigurator.BindingEntry oBinding = null;
                        foreach ( ComponentConfigurator.BindingEntry oCandidate in oFilter.GetBindings() )
                        {
                            if ( String.Compare( oCandidate.GetBindingName(), oEntry.GetName(), true ) == 0 )
                            {
                                oBinding = oCandidate;
                                break;
                            }
                        }
                        // Unlike a disabled binding, a missing binding drops the adapter from the
                        // result altogether.
                        if ( oBinding == null )
                        {
                            Trace.WriteLine( string.Format( "{0} is not bound to {1}", oEntry, oFilter ) );
                            continue;
                        }
                        Trace.WriteLine( string.Format( "{0} binding to {1} is {2}", oEntry, oFilter, oBinding.IsEnabled() ? "enabled" : "disabled" ) );
                        if ( oBinding.IsEnabled() && GetContext() != null )
                        {
                            // A disabled binding, or one with no driver installed, still adds the
                            // registration, only without a bound class info.
                            oRegistration.owner = GetContext().GetClassInfo();
                        }
                    }
                    aRegistrations.Add( oRegistration );
                }
                catch ( Exception eEntryException )
                {
                    Trace.WriteLine( string.Format( "Error reading adapter {0}!", oEntry.GetName() ) );
                    Trace.WriteLine( eEntryException.ToString() );
                }
            }
        }
        catch ( Exception eException )
        {
            Trace.WriteLine( "Error reading cti driver info!" );
            Trace.WriteLine( eException.ToString() );
        }
        return aRegistrations;
    }


    /// <summary>
    /// Builds the command line arguments for the network adapter with the given id
    /// </summary>
    private void SetNetworkArguments( Guid p_adapterId )
    {
        string result = string.Empty;

        // Every interface is checked; arguments from more than one interface with the same id
        // would be appended one after the other.
        foreach ( NetworkInterface networkInterface in NetworkInterface.GetAllNetworkInterfaces() )
        {
            // The "B" format gives the braced form matched against NetworkInterface.Id,
            // case-insensitively.
            string shouldInterfaceID = p_adapterId.ToString( "B" );
            if ( String.Compare( networkInterface.Id, shouldInterfaceID, true ) == 0 )
            {
                PhysicalAddress physicalAddress = networkInterface.GetPhysicalAddress();
                if ( physicalAddress != null )
                {
                    result += string.Format( "-mac {0} ", BitConverter.ToString( physicalAddress.GetAddressBytes() ) );
                }
                IPInterfaceProperties adapterProperties = networkInterface.GetIPProperties();
                foreach ( UnicastIPAddressInformation unicastAddress in adapterProperties.UnicastAddresses )
                {
                    // Only IPv4 addresses that are not loopback are passed on; IPv6 addresses are
                    // left out.
                    if ( unicastAddress.Address.AddressFamily == AddressFamily.InterNetwork && IPAddress.IsLoopback( unicastAddress.Address ) == false )
                    {
                        if ( result.Length > 0 )
                        {
                            result += " ";
                        }
                        result += string.Format( "-ip {0} ", unicastAddress.Address );
                    }
                }
                if ( networkInterface.OperationalStatus == OperationalStatus.Down )
                {
                    if ( result.Length > 0 )
                    {
                        result += " ";
                    }
                    // Added only for an interface that is down, with no trailing space; for
                    // example, a down adapter with only a MAC gives "-mac ...  -nocheck".
                    result += "-nocheck";
                }
            }
        }
        // Set even when no interface matched, in which case the arguments are an empty string.
        Arguments = result;
    }
    /// <summary>
    /// Name of the adapter's binding: the name of the device entry, which CollectRegistrations matches
    /// with the filter's bindings.
    /// </summary>
    private string m_bindingName;

    protected override void LoadEntry( DriverFileHelper.RegistryEntry entry )
    {
        // The base entry is loaded first, then the entry's name is kept as the binding name.
        base.LoadEntry( entry );
        m_bindingName = entry.GetName();
    }

    public string getBindingName()
    {
        return m_bindingName;
    }

    /// <summary>
    /// Name of the adapter while the filter is bound to it (a bound class info is set); null when no
    /// binding is enabled, so there is none to turn off.
    /// </summary>
    public string getAdapterName()
    {
        return GetOwner() == null ? null : GetDisplayName();
    }
    #endregion

    /// <summary>
    /// Driver product and matching class info found on this machine
    /// </summary>
    public sealed class RegistrationContext
    {
        /// <summary>
        /// The single catalog entry found for the driver; its path and version are what package
        /// items are matched against.
        /// </summary>
        private ComponentCatalog.ComponentInfo m_product;
        /// <summary>
        /// Either the class info matched from a package item, or the placeholder built from the
        /// product when nothing matched.
        /// </summary>
        private ComClassInfo m_classInfo;

        public RegistrationContext()
        {
        }

        public ComponentCatalog.ComponentInfo GetProduct()
        {
            return m_product;
        }

        internal void SetProduct( ComponentCatalog.ComponentInfo product )
        {
            m_product = product;
        }

        public ComClassInfo GetClassInfo()
        {
            return m_classInfo;
        }

        /// <summary>
        /// Internal, so only code in this assembly can change what the context holds.
        /// </summary>
        internal void SetClassInfo( ComClassInfo classInfo )
        {
            m_classInfo = classInfo;
        }
    }
}
