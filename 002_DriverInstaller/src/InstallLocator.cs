using Microsoft.Win32;
using System;
using System.Diagnostics;
using System.IO;
using System.Text.RegularExpressions;

/// <summary>
/// A package for the installed driver, found through its service registration.
/// </summary>
public sealed class InstallLocator : PackageNode
{
    /// <summary>
    /// The first locator built is cached for the whole process, so later calls reuse it even if the
    /// driver folder or registry values change.
    /// </summary>
    static InstallLocator m_installed;

    /// <summary>
    /// A driver package itemized by its directory, name, version and label.
    /// </summary>
    /// <param name="driverDir">Directory of the registered service.</param>
    public InstallLocator(string driverDir)
    {
        // check if driver directory is valid.
        if (String.IsNullOrEmpty(driverDir))
        {
            // Without a directory no plug-in paths can be formed, so construction fails instead of
            // creating an empty package.
            throw new Exception("no driver exists, applications must initialize the bridge of the device.");
        }

        description = driverDir;
        name = StringTable.GetString(289394548);
        version = new Version((string)Registry.GetValue(@"HKEY_LOCAL_MACHINE\SYSTEM\CurrentControlSet\Services\VPI25", "Version", "1.0.1.0"));
        label = (string)Registry.GetValue(@"HKEY_LOCAL_MACHINE\SYSTEM\CurrentControlSet\Services\VPI25", StringTable.GetString(289394682), StringTable.GetString(289394666));

        // When the first file exists it is read on its own with no exchange file; otherwise a
        // different driver file is tried with an exchange file that supplies the version.
        if (File.Exists(Path.Combine(Path.Combine(description, "Protocol_Plugins"), StringTable.GetString(289394213))))
        {
            ComClassInfo info = BuildDriverFile(ToolIds.NetClassId, Path.Combine(description, "Protocol_Plugins"), null, StringTable.GetString(289394213));
            if (info != null)
            {
                files.Add(info);
            }
        }
        else
        {
            ComClassInfo info = BuildDriverFile(ToolIds.NetClassId, Path.Combine(description, "Protocol_Plugins"), StringTable.GetString(289394259), StringTable.GetString(289394250));
            if (info != null)
            {
                files.Add(info);
            }
        }

        // The extra machine registration component is added only for build numbers of 1000 or more
        // and only when its file exists.
        if (VersionInfo.getBuildNumber() >= 1000 && File.Exists(Path.Combine(Path.Combine(description, "Protocol_Plugins"), StringTable.GetString(289405666))))
        {
            ComClassInfo info = BuildDriverFile(MachineRegistration.ClassId, Path.Combine(description, "Protocol_Plugins"), StringTable.GetString(289394277), StringTable.GetString(289405666));
            if (info != null)
            {
                files.Add(info);
            }
        }
    }

    /// <summary>
    /// Returns the installed package for the given id, or none.
    /// </summary>
    public static PackageNode[] GetInstalledLocators(Guid id)
    {
        if (id == ToolIds.NetClassId || id == MachineRegistration.ClassId)
        {
            string filePath = (string)Registry.GetValue(@"HKEY_LOCAL_MACHINE\SYSTEM\CurrentControlSet\Services\VPI25", "ImagePath", null);

            // ImagePath must name an existing file; its folder is treated as the install
            // directory.
            if (filePath != null && File.Exists(filePath))
            {
                string driverDir = Path.GetDirectoryName(filePath);

                if (driverDir != null && Directory.Exists(driverDir))
                {
                    if (m_installed == null)
                    {
                        m_installed = new InstallLocator(driverDir);
                    }

                    // A locator with no readable component files is treated as not installed and
                    // an empty array is returned.
                    if (m_installed.files.Count > 0)
                    {
                        return new PackageNode[] { m_installed };
                    }
                }
            }
        }

        return new PackageNode[0];
    }

    /// <summary>
    /// Checks whether the file name is the one of the driver.
    /// </summary>
    public static bool IsTargetFileName(string filePath)
    {
        // Comparison is exact and case-sensitive, so a differently cased file name does not match.
        string fileName = Path.GetFileName(filePath);
        return fileName.Equals(StringTable.GetString(289394250));
    }

    #region private method
    protected ComClassInfo BuildDriverFile(Guid plugInId, string plugInDir, string exchangeDLL, string driverDLL)
    {
        string exchangeDLLPath = null;

        //  Exchange DLL is optional so do not try to find it if it does not exist.
        if (exchangeDLL != null)
        {
            exchangeDLLPath = System.IO.Path.Combine(plugInDir, exchangeDLL);
        }

        string defaultdriverdll = System.IO.Path.Combine(plugInDir, driverDLL);

        int fileMajorPart = 0;
        int fileMinorPart = 0;
        int fileBuildPart = 0;
        int filePrivatePart = 0;

        bool isExchange = true;

        if (exchangeDLLPath == null || !File.Exists(exchangeDLLPath))
        {
            isExchange = false;
        }

        if (!File.Exists(defaultdriverdll))
        {
            Trace.WriteLine(String.Format("Could not find a driver DLL '{0}'.", defaultdriverdll));
            return null;
        }

        // The version comes from the exchange file's resource version when that file exists,
        // otherwise it is parsed from the text of the driver file.
        if (isExchange)
        {
            // Exchange libraries have version number but default driver dll do not.
            FileVersionInfo exchangeInfo = FileVersionInfo.GetVersionInfo(exchangeDLLPath);

            fileMajorPart = exchangeInfo.FileMajorPart;
            fileMinorPart = exchangeInfo.FileMinorPart;
            fileBuildPart = exchangeInfo.FileBuildPart;
            filePrivatePart = exchangeInfo.FilePrivatePart;
        }
        else if (!ParseVersion(defaultdriverdll, out fileMajorPart, out fileMinorPart, out fileBuildPart, out filePrivatePart))
        {
            // error if the version could not be determined.
            Trace.WriteLine(String.Format("Could not find a valid driver version '{0}'.", defaultdriverdll));
            return null;
        }

        Version version = new Version(fileMajorPart, fileMinorPart, fileBuildPart, filePrivatePart);
        return new ComClassInfo(plugInId, exchangeDLL, defaultdriverdll, version, this);
    }

    /// <summary>
    /// Parse the version elements out of the file.
    /// </summary>
    bool ParseVersion(string filePath, out int major, out int minor, out int build, out int revision)
    {
        major = 0;
        minor = 0;
        build = 0;
        revision = 0;

        // The whole driver file is read as text; a product version line arms the parser and the
        // next line that is not empty and not a comment is read as the version.
        string[] lines = File.ReadAllLines(filePath);
        string productSearchPattern = @" *[Pp]roduct +[Vv]ersion";
        string elementsSearchPattern = @""" *= *([a-fA-F0-9x]+) *: *([a-fA-F0-9x]+) *: *([a-fA-F0-9x]+) *: *([a-fA-F0-9x]+) *""";
        string valueSearchPattern = @"([a-fA-F0-9x]+) *: *([a-fA-F0-9x]+) *: *([a-fA-F0-9x]+)( *: *([a-fA-F0-9x]+))?";

        bool productVersionFound = false;

        // find the version elements in the supported file types.
        foreach (var line in lines)
        {
            // look for empty lines.
            if (String.IsNullOrEmpty(line))
                continue;

            // look for comments.
            if (line.TrimStart().StartsWith(@"//"))
                continue;

            // look for product version lines.
            Match productVersionMatch = Regex.Match(line, productSearchPattern);

            if (productVersionMatch.Success)
            {
                productVersionFound = true;
                continue;
            }

            // read the version entry.
            if (productVersionFound)
            {
                Match elementsMatch = Regex.Match(line, elementsSearchPattern);

                // Because of the && this skips only when the match fails and the group count is
                // not 3; a failed match of this pattern reports 5 groups, so failures still go on
                // with empty group values.
                if (!elementsMatch.Success && elementsMatch.Groups.Count != 3)
                    continue;

                string values = elementsMatch.Groups[0].Value.Trim();
                Match valueMatch = Regex.Match(values, valueSearchPattern);

                // the revision number is optional.
                if (!valueMatch.Success && (valueMatch.Groups.Count < 4 || valueMatch.Groups.Count > 5))
                    continue;

                string majorText = valueMatch.Groups[1].Value.Trim();
                string minorText = valueMatch.Groups[2].Value.Trim();
                string pointText = valueMatch.Groups[3].Value.Trim();
                string tweakText = "0";

                // The revision is the optional fourth part (group 5); without it the revision stays 0.
                if (valueMatch.Groups[5].Success)
                {
                    tweakText = valueMatch.Groups[5].Value.Trim();
                }

                // TryParse reads decimal only; a hex value such as "0x1A" fails and leaves that
                // field at 0, yet the method still returns true.
                Int32.TryParse(majorText, out major);
                Int32.TryParse(minorText, out minor);
                Int32.TryParse(pointText, out build);
                Int32.TryParse(tweakText, out revision);

                return true;
            }
        }

        return false;
    }
    #endregion
}
