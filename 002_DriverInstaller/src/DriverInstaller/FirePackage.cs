using System;
using System.IO;
using Microsoft.Win32;

namespace DriverInstaller
{
    /// <summary>
    /// The Fire package consists of the FireGrab driver package
    /// </summary>
    public class FirePackage : ProductDriver
    {
        #region Constructors

        #region Constructor 1: create instance from existing installation

        /// <summary>
        /// Creates an instance of FirePackage from an existing installation.
        /// Reads all driver package installations made for FirePackage
        /// </summary>
        /// <param name="productInstallation">an existing installation</param>
        /// <param name="creationTime">the time of when the installation has been made</param>
        public FirePackage(PackageRecord productInstallation, DateTime creationTime)
            : base(productInstallation, creationTime)
        {
            // Check if install location exists
            description = null;
            // The install directory is read from the registry, not from the installation record,
            // so it can differ from what the record holds.
            using (RegistryKey applicationKey = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\ObtaTec Technologies\Vimba"))
            {
                if (applicationKey != null)
                {
                    // A missing InstallDir value leaves description null, and the check below then
                    // throws.
                    description = (string)applicationKey.GetValue("InstallDir");
                }
            }

            // Evaluate the install directory
            if (string.IsNullOrEmpty(description))
            {
                // Thrown when the key or value is missing or empty; no instance is made without a
                // directory.
                throw new Exception(StringTable.GetString(289375817));
            }
        }

        #endregion

        #endregion

        /// <summary>
        /// Product code for FirePackage
        /// </summary>
        private static readonly Guid productCode_FirePackage = new Guid("{7959BF11-476A-4df1-AE50-76F2D7ACA0FC}");

        /// <summary>
        /// Gets list of FirePackages that are installed
        /// </summary>
        /// <param name="deviceClassGuid"></param>
        /// <returns></returns>
        public static PackageNode[] GetInstalledProducts(Guid deviceClassGuid)
        {
            if (deviceClassGuid == RegisteredProvider.ProviderId)
            {
                // Any id other than the provider class id yields an empty array.
                return ProductDriver.LoadDrivers(productCode_FirePackage, typeof(FirePackage));
            }

            return new PackageNode[0];
        }

        /// <summary>
        /// Adds all driver packages FirePackage consists of
        /// </summary>
        protected override void AddDriverPackages()
        {
            // decide whether the current os is 64Bit or not; asked of the os, because a 32 bit process
            // on a 64 bit os sees "x86" in PROCESSOR_ARCHITECTURE
            bool is64Bit = Environment.Is64BitOperatingSystem;

            string driverInfPath;

            if (is64Bit)
            {
                driverInfPath = @"Drivers\queasyGrab 0.2.6.21 (64Bit)\FireGrab.inf";
            }
            else
            {
                driverInfPath = @"Drivers\queasyGrab 0.2.6.21\FireGrab.inf";
            }

            // No files are added when the package cannot be created.
            ComClassInfo firegrabPackage = CreateDriverFile(RegisteredProvider.ProviderId, Path.Combine(description, driverInfPath), "PCIFireGrabber_Driver_Name", "firegrabber_driver_description");

            if (firegrabPackage != null)
            {

                // x64 OS files 
                string vimbaxSysFile = Path.Combine(Path.Combine(description, @"Drivers\queasyGrab 0.2.6.21 (64Bit)"), "firegrab.sys");
                // The 64 bit files go to the native system directory (Sysnative from a 32 bit process on
                // a 64 bit os, whose System32 is redirected) and the 32 bit files to System_x86.
                string nativeSystemFolder = is64Bit && !Environment.Is64BitProcess ? Path.Combine(SpecialFolders.GetSpecialFolderPath(SpecialFolders.SpecialFolder.Windows), "Sysnative") : SpecialFolders.GetSpecialFolderPath(SpecialFolders.SpecialFolder.System);
                string destVimbaxSysFile = Path.Combine(nativeSystemFolder, "firegrab.sys");
                firegrabPackage.AddPair(vimbaxSysFile, destVimbaxSysFile);

                string vimbaxCatFile = Path.Combine(Path.Combine(description, @"Drivers\queasyGrab 0.2.6.21 (64Bit)"), "VimbaSys.cat");
                string destVimbaxCatFile = Path.Combine(nativeSystemFolder, "VimbaSys.cat");
                firegrabPackage.AddPair(vimbaxCatFile, destVimbaxCatFile);

                // x86 OS files; on a 64Bit operating system copy the 32Bit driver to the x86 system folder
                if (is64Bit)
                {
                    vimbaxSysFile = Path.Combine(Path.Combine(description, @"Drivers\queasyGrab 0.2.6.21"), "firegrab.sys");
                    destVimbaxSysFile = Path.Combine(SpecialFolders.GetSpecialFolderPath(SpecialFolders.SpecialFolder.System_x86), "firegrab.sys");
                    firegrabPackage.AddPair(vimbaxSysFile, destVimbaxSysFile);

                    vimbaxCatFile = Path.Combine(Path.Combine(description, @"Drivers\queasyGrab 0.2.6.21"), "VimbaSys.cat");
                    destVimbaxCatFile = Path.Combine(SpecialFolders.GetSpecialFolderPath(SpecialFolders.SpecialFolder.System_x86), "VimbaSys.cat");
                    firegrabPackage.AddPair(vimbaxCatFile, destVimbaxCatFile);
                }

                files.Add(firegrabPackage);
            }
        }

        /// <summary>
        /// Accesses if the FirePackage package is compatible with
        /// a new product installation
        /// </summary>
        /// <param name="newProduct">product to verify the compatibility with
        /// the FirePackage package</param>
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
