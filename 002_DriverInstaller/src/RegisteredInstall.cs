/*
 * Finds installed packages by scanning the machine's uninstall registry entries for display names
 * that contain one of the known file names. Each match becomes a package whose version is taken
 * from the display name and whose install folder comes from InstallLocation. CheckFileVersion then
 * looks for the DLL and LIB in that folder and, when both exist, records the DLL's file version as
 * a ComClassInfo in the package's files. Entries with no display name, no matching name or no
 * install location are skipped.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Diagnostics;

public sealed class RegisteredInstall : PackageNode
{
    private string dllFileName = "Python32.dll";
    private string libFileName = "Python32.lib";

    #region Constructor

    /// <summary>
    /// Private, so instances come only from FindInstalled.
    /// </summary>
    private RegisteredInstall()
    {
        if (VersionInfo.getBuildNumber() >= 1000)
        {
            Trace.WriteLine("NewerVersionsDependencyChecker: Version 4.2+ solves the NearestForward bug");
            dllFileName = "Python32.dll";
            libFileName = "Python32.lib";
        }
    }
    #endregion

    #region FindInstalled
    /// <summary>
    /// Tried in array order as a case-sensitive substring of the display name; the first hit
    /// becomes the package name.
    /// </summary>
    private static readonly string[] KeyNames = new string[] { "Python32.dll", "Python32.lib" };

    /// <summary>
    /// Find the packages installed on this machine
    /// </summary>
    /// <returns></returns>
    public static PackageNode[] FindInstalled(Guid deviceClassGuid)
    {
        List<PackageNode> packages = new List<PackageNode>();

        // Only this device class is searched; any other class gives an empty array.
        if (deviceClassGuid == MachineRegistration.ClassId)
        {
            // Each subkey of the Uninstall key describes one installed product; the using blocks
            // dispose every key opened here.
            using (Microsoft.Win32.RegistryKey uninstallKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall"))
            {
                foreach (string keyName in uninstallKey.GetSubKeyNames())
                {
                    using (Microsoft.Win32.RegistryKey entryKey = uninstallKey.OpenSubKey(keyName))
                    {
                        // A missing DisplayName value yields null, and the entry is skipped.
                        string displayName = (string)entryKey.GetValue("DisplayName", null);
                        if (string.IsNullOrEmpty(displayName))
                            continue;
                        string foundKeyName = null;
                        foreach (string key in KeyNames)
                        {
                            if (displayName.Contains(key))
                            {
                                foundKeyName = key;
                                break;
                            }
                        }

                        if (string.IsNullOrEmpty(foundKeyName))
                            continue;

                        RegisteredInstall package = new RegisteredInstall();
                        package.name = foundKeyName;
                        package.version = VersionFromName(displayName);
                        package.description = (string)entryKey.GetValue("InstallLocation", null);

                        // InstallLocation is the folder CheckFileVersion searches, so an entry
                        // without it is dropped before any file check.
                        if (string.IsNullOrEmpty(package.description))
                        {
                            Trace.WriteLine("NewerVersionsDependencyChecker: Can't read install path registry key");
                            continue;
                        }

                        package.CheckFileVersion();
                        Trace.WriteLine(string.Format("NewerVersionsDependencyChecker found: PackageName : {0}, version {1} ({2})", package.GetName(), package.GetVersion(), entryKey.ToString()));
                        package.Dump();

                        packages.Add(package);
                    }
                }
            }
        }

        // Empty when the class id differs or no entry matched.
        return packages.ToArray();
    }

    #endregion

    /// <summary>
    /// Extract the version from the product name
    /// </summary>
    /// <param name="name"></param>
    /// <returns></returns>
    private static Version VersionFromName(string name)
    {
        // Takes the first run of three dot-separated numbers, e.g. a display name containing
        // "Runtime 3.2.1 (x86)" gives Version 3.2.1; a name without such a run gives null.
        Regex regex = new Regex(@"(?<MINOR>\d+\.\d+\.\d+)");
        Match versionMatch = regex.Match(name);
        if (versionMatch == null || !versionMatch.Success)
            return null;
        return new Version(versionMatch.Groups["MINOR"].Value);
    }

    private void CheckFileVersion()
    {
        string pathDLL = System.IO.Path.Combine(description, dllFileName);
        string pathLIB = System.IO.Path.Combine(description, libFileName);

        // Check if file exist
        if (System.IO.File.Exists(pathDLL) == false)
        {
            Trace.WriteLine(string.Format("NewerVersionsDependencyChecker : Can't find runtime {0}", pathDLL));
            // A missing file only leaves files unchanged; FindInstalled still adds the package.
            return;
        }

        if (System.IO.File.Exists(pathLIB) == false)
        {
            Trace.WriteLine(string.Format("NewerVersionsDependencyChecker : Can't find runtime {0}", pathLIB));
            return;
        }

        // Check version
        FileVersionInfo runtimePackageVersion = FileVersionInfo.GetVersionInfo(pathDLL);
        // Built from the DLL's file version resource, not from the display name, e.g. parts 3, 2,
        // 1 and 0 give 3.2.1.0.
        Version version = new Version(runtimePackageVersion.FileMajorPart, runtimePackageVersion.FileMinorPart, runtimePackageVersion.FileBuildPart, runtimePackageVersion.FilePrivatePart);

        // The DLL is stored by file name only, while the LIB is stored with its full path.
        files.Add(new ComClassInfo(MachineRegistration.ClassId, dllFileName, pathLIB, version, this));
    }

    /// <summary>
    /// Is this Version compatible as a depency (eg are its change compatible with the required version).
    /// </summary>
    /// <param name="newProduct">Version to test.</param>
    /// <returns>True if compatible with this Version, false otherwise.</returns>
    public override bool IsCompatibleWith(PackageNode newProduct)
    {
        return base.IsCompatibleWith(newProduct);
    }
}
