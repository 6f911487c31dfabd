using System;

namespace DriverInstaller
{
    /// <summary>
    /// VimbaIWrapper product installation for USB transport layer
    /// </summary>
    public class UsbTL : ProductDriver
    {
        #region Constructors

        #region Constructor 1: create instance from existing installation

        /// <summary>
        /// Creates an instance of UsbTL from an existing installation.
        /// Reads all driver package installations made for UsbTL
        /// </summary>
        /// <param name="productInstallation">an existing installation</param>
        /// <param name="creationTime">the time of when the installation has been made</param>
        public UsbTL(PackageRecord productInstallation, DateTime creationTime)
            : base(productInstallation, creationTime)
        {
            // Check if install location exists
            description = productInstallation.getInstallDir();
            // An empty install directory makes construction fail.
            if (string.IsNullOrEmpty(description))
            {
                throw new Exception(StringTable.GetString(289395742));
            }
        }

        #endregion

        #endregion

        /// <summary>
        /// Product code for USB transport layer
        /// </summary>
        private static readonly Guid productCode_UsbTL = new Guid("{0B3B0F92-9B0A-423c-8EE3-70D8BA1CBCCE}");

        /// <summary>
        /// Gets list of UsbTL that are installed
        /// </summary>
        /// <param name="deviceClassGuid"></param>
        /// <returns></returns>
        public static PackageNode[] GetInstalledProducts(Guid deviceClassGuid)
        {
            // Only the USB class id returns installations.
            if (deviceClassGuid == ToolIds.UsbClassId)
            {
                return ProductDriver.LoadDrivers(productCode_UsbTL, typeof(UsbTL));
            }
            return new PackageNode[0];
        }

        /// <summary>
        /// Accesses if the UsbTL driver package is compatible with
        /// a new product installation
        /// </summary>
        /// <param name="newProduct">product to verify the compatibility with
        /// the UsbTL driver</param>
        /// <returns>true if the products are compatible</returns>
        public override bool IsCompatibleWith(PackageNode newProduct)
        {
            return base.IsCompatibleWith(newProduct);
        }

        /// <summary>
        /// Adds all driver packages UsbTL consists of
        /// </summary>
        protected override void AddDriverPackages()
        {
            // decide whether the current os is 64Bit or not; asked of the os, because a 32 bit process
            // on a 64 bit os sees "x86" in PROCESSOR_ARCHITECTURE
            bool is64Bit = Environment.Is64BitOperatingSystem;

            // OS dependent driver name for USB driver
            string driverFileName = is64Bit ? @"Drivers\cl\ObtaTecClDriver.inf" : @"Driver for Win 7_0_RC7 (0_8_9_1 API)\AlliedVisionClDriver.inf";

            ComClassInfo usbTLPackage = CreateDriverFile(ToolIds.UsbClassId, System.IO.Path.Combine(description, "Disable_VimbaX_CLDriver"),
                    driverFileName,
                "ObtaTecLegacyDevice_0");

            // A null package adds nothing.
            if (usbTLPackage != null)
            {
                files.Add(usbTLPackage);
            }
        }
    }
}
