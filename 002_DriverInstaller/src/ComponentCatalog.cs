using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;

/// <summary>
/// Looks up installed components: the transport layer files consumer applications load, found in the
/// directories of the GenTL search path variables, and the network components of the network
/// configuration.
/// </summary>
public static class ComponentCatalog
{
    /// <summary>
    /// Environment variables holding the directories, separated by ';', in which transport layers are
    /// installed for 64-bit and 32-bit consumers.
    /// </summary>
    private static readonly string[] SearchPathVariables = new string[] { "GENICAM_GENTL64_PATH", "GENICAM_GENTL32_PATH" };

    /// <summary>
    /// Returns each installed transport layer file with the given file name, with its version.
    /// </summary>
    public static ComponentInfo[] FindTransportLayers(string name)
    {
        List<ComponentInfo> components = new List<ComponentInfo>();
        List<string> paths = new List<string>();
        foreach (string variable in SearchPathVariables)
        {
            string value = Environment.GetEnvironmentVariable(variable);
            if (string.IsNullOrEmpty(value))
            {
                continue;
            }
            foreach (string directory in value.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
            {
                string path = Path.Combine(directory.Trim(), name);
                if (!File.Exists(path))
                {
                    continue;
                }
                string fullPath = Path.GetFullPath(path);
                // The same directory listed in both variables is counted once.
                if (paths.Contains(fullPath.ToLowerInvariant()))
                {
                    continue;
                }
                paths.Add(fullPath.ToLowerInvariant());
                FileVersionInfo versionInfo = FileVersionInfo.GetVersionInfo(fullPath);
                Version version = new Version(versionInfo.FileMajorPart, versionInfo.FileMinorPart, versionInfo.FileBuildPart, versionInfo.FilePrivatePart);
                components.Add(new ComponentInfo(Path.GetFileName(fullPath), fullPath, version));
            }
        }
        return components.ToArray();
    }

    /// <summary>
    /// Returns the network component with the given id from the network configuration, or none.
    /// </summary>
    public static ComponentConfigurator.ComponentInfo[] FindComponents(string id)
    {
        using (ComponentConfigurator configurator = new ComponentConfigurator("Driver Installer", false))
        {
            ComponentConfigurator.ComponentInfo component = configurator.FindComponent(id);
            if (component == null)
            {
                return new ComponentConfigurator.ComponentInfo[0];
            }
            return new ComponentConfigurator.ComponentInfo[] { component };
        }
    }

    /// <summary>
    /// An installed transport layer file: its name, full path and version.
    /// </summary>
    public sealed class ComponentInfo
    {
        private string name;
        private string path;
        private Version version;

        public ComponentInfo(string name, string path, Version version)
        {
            this.name = name;
            this.path = path;
            this.version = version;
        }

        /// <summary>
        /// File name of the component.
        /// </summary>
        public string GetName()
        {
            return name;
        }

        /// <summary>
        /// Full path of the component's file.
        /// </summary>
        public string GetPath()
        {
            return path;
        }

        public Version GetVersion()
        {
            return version;
        }

        public override string ToString()
        {
            return string.Format("{0} v{1}", name, version);
        }
    }
}
