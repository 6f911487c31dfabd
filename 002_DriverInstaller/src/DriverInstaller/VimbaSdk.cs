using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace DriverInstaller
{
    /// <summary>
    /// VimbaIWrapper product installation for a complete
    /// VimbaIWrapper installation
    /// </summary>
    public class VimbaSdk : ProductDriver
    {

        #region Constructors

        #region Constructor 1: create instance from existing installation

        /// <summary>
        /// Creates an instance of VimbaSdk from an existing installation.
        /// Reads all driver package installations made for VimbaSdk
        /// </summary>
        /// <param name="productInstallation">an existing installation</param>
        /// <param name="creationTime">the time of when the installation has been made</param>
        public VimbaSdk(PackageRecord productInstallation, DateTime creationTime)
            : base(productInstallation, creationTime)
        {
            // Check if install location exists
            description = productInstallation.getInstallDir();
            // The directory must be set before the transport layers are searched, because the
            // match below takes the layers that lie in it.
            if (string.IsNullOrEmpty(description))
            {
                throw new Exception(StringTable.GetString(289393328));
            }

            // Find installed transport layers and add them to report list
            findInstalledTransportLayers();
        }
        #endregion

        #endregion

        /// <summary>
        /// Product code for VimbaIWrapper
        /// </summary>
        private static readonly Guid productCode_VimbaSdk = new Guid("{042C3ED3-7F50-43d5-8DC8-A320AE10F19C}");

        /// <summary>
        /// Gets list of VimbaSdk installed for any camera bus
        /// </summary>
        /// <param name="deviceClassGuid"></param>
        /// <returns></returns>
        public static PackageNode[] GetInstalledProducts(Guid deviceClassGuid)
        {
            // Answers for all three class ids, so the same SDK installation shows up for each bus.
            if ((deviceClassGuid == RegisteredProvider.ProviderId) ||
                (deviceClassGuid == MachineRegistration.ClassId) || 
                (deviceClassGuid == ToolIds.UsbClassId))
            {
                return ProductDriver.LoadDrivers(productCode_VimbaSdk, typeof(VimbaSdk));
            }
            return new PackageNode[0];
        }

        /// <summary>
        /// Accesses if the VimbaSdk driver package is compatible with
        /// a new product installation
        /// </summary>
        /// <param name="newProduct">product to verify the compatibility with
        /// the VimbaSdk driver</param>
        /// <returns>true if the products are compatible</returns>
        public override bool IsCompatibleWith(PackageNode newProduct)
        {
            bool compatible = base.IsCompatibleWith(newProduct);

            // Installer is always compatible
            if (!compatible)
            {
                compatible = (newProduct is DriverProduct);
            }

            return compatible;
        }

        /// <summary>
        /// Adds all driver packages VimbaSdk is build of
        /// </summary>
        protected override void AddDriverPackages()
        {
            // Files come only from the children found during construction, so an SDK with no
            // matching layers has no files.
            foreach (PackageNode transportLayer in GetChildren())
            {
                files.AddRange(transportLayer.GetFiles());
            }
        }

        /// <summary>
        /// Accesses all transport layers and copies required 
        /// information to VimbaSdk installation
        /// </summary>
        private void findInstalledTransportLayers()
        {
            // Indent and Unindent are paired through finally, so an exception cannot leave the
            // trace indented.
            Trace.Indent();

            try
            {
                // A layer belongs here when its folder lies in this one, not in a sibling named alike.
                char separator = System.IO.Path.DirectorySeparatorChar;
                string sdkFolder = GetDescription().TrimEnd(separator) + separator;

                // Check if FireGrab is installed with Vimba
                PackageNode[] tlInstallationFG = FireGrabTL.GetInstalledProducts(RegisteredProvider.ProviderId);
                foreach (PackageNode tlInstallation in tlInstallationFG)
                {
                    Trace.WriteLine(string.Format(@"tl {0} vs. {1}", tlInstallation.GetDescription(), GetDescription()));

                    // Add Fire grabber driver package if it has been used within current installation
                    if ((tlInstallation.GetDescription() + separator).StartsWith(sdkFolder))
                    {
                        Trace.WriteLine(@"ADDED TL FireGrab " );
                        // Remove package the standalone FireGrabTL instance and add it to the VimbaSDK instance
                        foreach (ComClassInfo package in tlInstallation.GetFiles())
                        {
                            package.SetPackage(this);
                        }
                        children.Add(tlInstallation);
                        // At most one layer of each kind is adopted; the first match wins.
                        break;
                    }
                }

                // Check if GigETL is installed
                PackageNode[] tlInstallationGE = GigETL.GetInstalledProducts(MachineRegistration.ClassId);
                foreach (PackageNode tlInstallation in tlInstallationGE)
                {
                    Trace.WriteLine(string.Format(@"tl {0} vs. {1}", tlInstallation.GetDescription(), GetDescription()));

                    // Add GigE driver package if it has been used within current installation
                    if ((tlInstallation.GetDescription() + separator).StartsWith(sdkFolder))
                    {
                        Trace.WriteLine(@"ADDED TL GiGE ");
                        // Remove package the standalone GigETL instance and add it to the VimbaSDK
                        foreach (ComClassInfo package in tlInstallation.GetFiles())
                        {
                            package.SetPackage(this);
                        }
                        children.Add(tlInstallation);
                        break;
                    }
                }

                // Check if UsbTL is installed
                PackageNode[] tlInstallationUSB = UsbTL.GetInstalledProducts(ToolIds.UsbClassId);
                foreach (PackageNode tlInstallation in tlInstallationUSB)
                {
                    Trace.WriteLine(string.Format(@"tl {0} vs. {1}", tlInstallation.GetDescription(), GetDescription()));

                    // Add USB driver package if it has been used within current installation
                    if ((tlInstallation.GetDescription() + separator).StartsWith(sdkFolder))
                    {
                        Trace.WriteLine(@"ADDED TL USB ");
                        // Remove package the standalone UsbTL instance and add it to the VimbaSDK
                        foreach (ComClassInfo package in tlInstallation.GetFiles())
                        {
                            package.SetPackage(this);
                        }
                        children.Add(tlInstallation);
                        break;
                    }
                }
            }
            finally
            {
                Trace.Unindent();
            }
        }
    }
}
