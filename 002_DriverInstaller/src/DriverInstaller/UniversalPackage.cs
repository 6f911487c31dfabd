using System;
using System.IO;
using System.Diagnostics;
using Microsoft.Win32;

namespace DriverInstaller
{
    /// <summary>
    /// The universal package consists of the CL and the GigE driver packages
    /// </summary>
    public class UniversalPackage : ProductDriver
    {
        #region VariableDeclaration
        private string gevDriverFileName = @"1_7_0\GARVIDEX_IP_Driver.inf";
        private string gevSupportFileName = @"Disable_VimbaXIPDriver\GARVIDEX_IP_Driver.inf";
        #endregion

        #region Constructors

        #region Constructor 1: create instance from existing installation

        /// <summary>
        /// Creates an instance of UniversalPackage from an existing installation.
        /// Reads all driver package installations made for UniversalPackage
        /// </summary>
        /// <param name="productInstallation">an existing installation</param>
        /// <param name="creationTime">the time of when the installation has been made</param>
        public UniversalPackage(PackageRecord productInstallation, DateTime creationTime)
            : base(productInstallation, creationTime)
        {
            // At build number 1000 or higher the GigE file names are swapped for the alternate
            // driver.
            if (VersionInfo.getBuildNumber() >= 1000)
            {
                Trace.WriteLine(StringTable.GetString(289394874));
                gevDriverFileName = @"Vimba_1.6.0_Drivers\uvision_5.0\VimbaUVisionRT.inf";
                gevSupportFileName = @"Disable_VimbaXUVisionDriver\VimbaUVisionRT.inf";
            }

            // Check if install location exists
            using (RegistryKey applicationKey = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\ObtaTec Technologies\VimbaX"))
            {
                // A missing key leaves description null, which the check below turns into an
                // exception.
                if (applicationKey != null)
                {
                    description = (string)applicationKey.GetValue("InstallDir");
                }
            }

            // Evaluate the install directory
            if (string.IsNullOrEmpty(description))
            {
                throw new Exception(StringTable.GetString(289395518));
            }
        }

        #endregion

        #endregion

        /// <summary>
        /// Product code for UniversalPackage
        /// </summary>
        private static readonly Guid productCode_UniversalPackage = new Guid("{BAFEB4B3-2F19-48c4-82A6-02C577849635}");

        /// <summary>
        /// Gets list of UniversalPackages that are installed
        /// </summary>
        /// <param name="deviceClassGuid"></param>
        /// <returns></returns>
        public static PackageNode[] GetInstalledProducts(Guid deviceClassGuid)
        {
            // Answers for both the provider and the machine class ids, so one installation can be
            // listed under both.
            if ((deviceClassGuid == RegisteredProvider.ProviderId) || (deviceClassGuid == MachineRegistration.ClassId))
            {
                return ProductDriver.LoadDrivers(productCode_UniversalPackage, typeof(UniversalPackage));
            }

            return new PackageNode[0];
        }

        /// <summary>
        /// Adds all driver packages UniversalPackage consists of
        /// </summary>
        protected override void AddDriverPackages()
        {
            // Each of the two packages is added on its own, so one can be missing while the other
            // is still listed.
            ComClassInfo firegrabPackage = CreateDriverFile(RegisteredProvider.ProviderId, Path.Combine(description, @"Drivers\cl\ObtaTecClDriver.inf"), "PCIFireGrabber_Driver_Name", "firegrabber_driver_description");
            if (firegrabPackage != null)
            {
                files.Add(firegrabPackage);
            }

            ComClassInfo gigeTLPackage = CreateDriverFile(MachineRegistration.ClassId, Path.Combine(description, @"Drivers\ip\garvidex_ip_driver.inf"),
                    gevDriverFileName,
                    gevSupportFileName);
            if (gigeTLPackage != null)
            {
                files.Add(gigeTLPackage);
            }
        }

        /// <summary>
        /// Accesses if the UniversalPackage package is compatible with
        /// a new product installation
        /// </summary>
        /// <param name="newProduct">product to verify the compatibility with
        /// the UniversalPackage package</param>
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
    }
}
