using System;

namespace DriverInstaller
{
    /// <summary>
    /// VimbaIWrapper product installation for FireGrab transport layer
    /// </summary>
    public class FireGrabTL : ProductDriver
    {
        #region Constructors

        #region Constructor 1: create instance from existing installation

        /// <summary>
        /// Creates an instance of FireGrabTL from an existing installation.
        /// Reads all driver package installations made for FireGrabTL
        /// </summary>
        /// <param name="productInstallation">an existing installation</param>
        /// <param name="creationTime">the time of when the installation has been made</param>
        public FireGrabTL(PackageRecord productInstallation, DateTime creationTime)
            : base(productInstallation, creationTime)
        {
            // Check if install location exists
            description = productInstallation.getInstallDir();
            // An empty or missing install directory makes the constructor throw, so no instance
            // exists without a usable base path.
            if (string.IsNullOrEmpty(description))
            {
                throw new Exception(StringTable.GetString(289376013));
            }
        }

        #endregion

        #endregion

        /// <summary>
        /// Product code for FireGrab transport layer
        /// </summary>
        private static readonly Guid productCode_FireGrabTL = new Guid("{53631D87-0BF2-4895-98EB-562698534E9F}");

        /// <summary>
        /// Gets list of FireGrabTL that are installed
        /// </summary>
        /// <param name="deviceClassGuid"></param>
        /// <returns></returns>
        public static PackageNode[] GetInstalledProducts(Guid deviceClassGuid)
        {
            if (deviceClassGuid == RegisteredProvider.ProviderId)
            {
                // Only the provider class id returns FireGrabTL installations; any other id gives
                // an empty array, never null.
                return ProductDriver.LoadDrivers(productCode_FireGrabTL, typeof(FireGrabTL));
            }
            return new PackageNode[0];
        }

        /// <summary>
        /// Accesses if the FireGrab driver package is compatible with
        /// a new product installation
        /// </summary>
        /// <param name="newProduct">product to verify the compatibility with
        /// the FireGrab driver</param>
        /// <returns>true if the products are compatible</returns>
        public override bool IsCompatibleWith(PackageNode newProduct)
        {
            bool compatible = base.IsCompatibleWith(newProduct);

            // Installer is always compatible
            if (!compatible)
            {
                // When the base check fails, any DriverProduct is still treated as compatible.
                compatible = (newProduct is DriverProduct);
            }

            return compatible;
        }

        /// <summary>
        /// Adds all driver packages FireGrabTL consists of
        /// </summary>
        protected override void AddDriverPackages()
        {
            // decide whether the current os is 64Bit or not; asked of the os, because a 32 bit process
            // on a 64 bit os sees "x86" in PROCESSOR_ARCHITECTURE
            bool is64Bit = Environment.Is64BitOperatingSystem;

            string driverInfPath;

            if(is64Bit)
            {
                driverInfPath = @"Drivers\queasyGrab 0.2.6.21 (64Bit)\FireGrab.inf";
            }
            else
            {
                driverInfPath = @"Drivers\queasyGrab 0.2.6.21\FireGrab.inf";
            }

            // Returns null when no package is built, and then no files are added.
            ComClassInfo firegrabPackage = CreateDriverFile(RegisteredProvider.ProviderId, System.IO.Path.Combine(description, driverInfPath), "PCIFireGrabber_Driver_Name", "firegrabber_driver_description");
            if (firegrabPackage != null)
            {


                // x64 OS files go to the native system folder, which a 32 bit process on a 64 bit os
                // reaches through Sysnative (its System32 is redirected to the x86 system folder)
                string nativeSystemFolder = is64Bit && !Environment.Is64BitProcess ? System.IO.Path.Combine(SpecialFolders.GetSpecialFolderPath(SpecialFolders.SpecialFolder.Windows), "Sysnative") : SpecialFolders.GetSpecialFolderPath(SpecialFolders.SpecialFolder.System);
                string vimbaxSysFile = System.IO.Path.Combine(System.IO.Path.Combine(description, @"Drivers\queasyGrab 0.2.6.21 (64Bit)"), "firegrab.sys");
                string destVimbaxSysFile = System.IO.Path.Combine(nativeSystemFolder, "firegrab.sys");
                firegrabPackage.AddPair(vimbaxSysFile, destVimbaxSysFile);

                string vimbaxCatFile = System.IO.Path.Combine(System.IO.Path.Combine(description, @"Drivers\queasyGrab 0.2.6.21 (64Bit)"), "VimbaSys.cat");
                string destVimbaxCatFile = System.IO.Path.Combine(nativeSystemFolder, "VimbaSys.cat");
                firegrabPackage.AddPair(vimbaxCatFile, destVimbaxCatFile);

                // x86 OS files; on a 64Bit capable operating system copy the 32Bit driver to the x86 system folder
                if (is64Bit)
                {
                    vimbaxSysFile = System.IO.Path.Combine(System.IO.Path.Combine(description, @"Drivers\queasyGrab 0.2.6.21"), "firegrab.sys");
                    destVimbaxSysFile = System.IO.Path.Combine(SpecialFolders.GetSpecialFolderPath(SpecialFolders.SpecialFolder.System_x86), "firegrab.sys");
                    firegrabPackage.AddPair(vimbaxSysFile, destVimbaxSysFile);

                    vimbaxCatFile = System.IO.Path.Combine(System.IO.Path.Combine(description, @"Drivers\queasyGrab 0.2.6.21"), "VimbaSys.cat");
                    destVimbaxCatFile = System.IO.Path.Combine(SpecialFolders.GetSpecialFolderPath(SpecialFolders.SpecialFolder.System_x86), "VimbaSys.cat");
                    firegrabPackage.AddPair(vimbaxCatFile, destVimbaxCatFile);
                }

                // The package is listed only after all of its file mappings have been added.
                files.Add(firegrabPackage);
            }
        }
    }
}
