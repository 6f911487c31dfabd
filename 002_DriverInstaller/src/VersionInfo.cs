using System;

/// <summary>
/// Build number of this program, read from the version of its assembly; file names of newer driver
/// releases are chosen when it is 1000 or more.
/// </summary>
public static class VersionInfo
{
    public static int getBuildNumber()
    {
        Version version = typeof(VersionInfo).Assembly.GetName().Version;
        if (version == null)
        {
            return 0;
        }
        return version.Build;
    }
}
