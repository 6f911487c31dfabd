using System;
using System.IO;
using System.Diagnostics;

namespace DriverInstaller
{
    /// <summary>
    /// VimbaIWrapper product installation for GigE transport layer
    /// </summary>
    public class GigETL : ProductDriver
    {
        #region VariableDeclaration
        /// <summary>
        /// These defaults are replaced in the constructor when the build number is 1000 or higher.
        /// </summary>
        private string driverFileName = @"1_7_0\GARVIDEX_IP_Driver.inf";
        private string supportFileName = @"Disable_VimbaXIPDriver\GARVIDEX_IP_Driver.inf";
        #endregion

        #region Constructors

        #region Constructor 1: create instance from existing installation

        /// <summary>
        /// Creates an instance of GigETL from an existing installation.
        /// Reads all driver package installations made for GigETL
        /// </summary>
        /// <param name="productInstallation">an existing installation</param>
        /// <param name="creationTime">the time of when the installation has been made</param>
        public GigETL(PackageRecord productInstallation, DateTime creationTime)
            : base(productInstallation, creationTime)
        {
            // The file names are swapped before the install directory check, so they change even
            // if that check then throws.
            if (VersionInfo.getBuildNumber() >= 1000)
            {
                Trace.WriteLine(@"Detected Vimba version < 1.6.0; Updating instalation path of universal VimbaX.1.7.0 GigETL...");
                driverFileName = @"Vimba_1.6.0_Drivers\uvision_5.0\VimbaUVisionRT.inf";
                supportFileName = @"Disable_VimbaXUVisionDriver\VimbaUVisionRT.inf";
            }

            // Check if install location exists
            description = productInstallation.getInstallDir();
            if (string.IsNullOrEmpty(description))
            {
                throw new Exception(StringTable.GetString(289406192));
            }
        }

        #endregion

        #endregion

        /// <summary>
        /// Product code for GigE transport layer
        /// </summary>
        private static readonly Guid productCode_GigETL = new Guid("{B132E084-4379-4cb5-8DB2-24E0D3950FCF}");

        /// <summary>
        /// Gets list of GigETL that are installed
        /// </summary>
        /// <param name="deviceClassGuid"></param>
        /// <returns></returns>
        public static PackageNode[] GetInstalledProducts(Guid deviceClassGuid)
        {
            // Returns installations only for the machine class id; otherwise an empty array.
            if (deviceClassGuid == MachineRegistration.ClassId)
            {
                return ProductDriver.LoadDrivers(productCode_GigETL, typeof(GigETL));
            }
            return new PackageNode[0];
        }

        /// <summary>
        /// Accesses if the GigETL driver package is compatible with
        /// a new product installation
        /// </summary>
        /// <param name="newProduct">product to verify the compatibility with
        /// the GigETL driver</param>
        /// <returns>true if the products are compatible</returns>
        public override bool IsCompatibleWith(PackageNode newProduct)
        {
            return base.IsCompatibleWith(newProduct);
        }

        /// <summary>
        /// Adds all driver packages GigETL consists of
        /// </summary>
        protected override void AddDriverPackages()
        {
            // decide whether the current os is 64Bit or not; asked of the os, because a 32 bit process
            // on a 64 bit os sees "x86" in PROCESSOR_ARCHITECTURE
            bool is64Bit = Environment.Is64BitOperatingSystem;

            // Only a 64 bit os picks the 64 bit path; the two field values are passed as the last two
            // arguments below.
            string driverInfPath = is64Bit ? @"Drivers\queasyGrab 0.2.6.21 (64Bit)\FireGrab.inf" : @"Drivers\queasyGrab 0.2.6.21\FireGrab.inf";

            ComClassInfo gigeTLPackage = CreateDriverFile(MachineRegistration.ClassId, Path.Combine(description, driverInfPath),
                driverFileName,
                supportFileName);
            // A null package adds nothing.
            if (gigeTLPackage != null)
            {
                files.Add(gigeTLPackage);
            }
        }
    }
}
