using System;
using System.IO;
using System.Collections.Generic;
using System.Diagnostics;

 public abstract class ProductDriver : PackageNode
{
  protected abstract void AddDriverPackages();

  protected string productName;
  private Guid systemId;

  /// <summary>
  /// Called through Activator.CreateInstance in LoadDrivers, so every concrete subclass must expose
  /// a constructor with exactly these two parameter types.
  /// </summary>
  protected ProductDriver(PackageRecord cxsfVersionInfo, DateTime dtpTimeStamp)
  {
    this.SetGuid(Guid.Empty);
    this.name = cxsfVersionInfo.GetDisplayName();
    this.productName = cxsfVersionInfo.GetProductName();
    this.version = cxsfVersionInfo.GetVersion();
    this.buildDate = cxsfVersionInfo.GetInstallDate();
    this.fileDate = dtpTimeStamp;

    string strVersion = this.version.ToString();
    if (this.name.EndsWith(strVersion))
    {
      this.name = this.name.Substring(0, this.name.Length - strVersion.Length).TrimEnd(new char[0]);
    }
  }

  protected static PackageNode[] LoadDrivers(Guid gqgSystemID, Type objAssembledPackageType)
  {
    List<PackageNode> gqgAssembledPackages = new List<PackageNode>();
    string strSearchPattern = StringTable.GetString(289402182) + gqgSystemID.ToString() + StringTable.GetString(289402190);
    List<PackageRecord> cxsfDriverVersionInfoList = new List<PackageRecord>();
    cxsfDriverVersionInfoList.AddRange(PackageRecord.FindRelated(strSearchPattern));
    foreach (PackageRecord cxsfVersionInfo in cxsfDriverVersionInfoList)
    {
      // Records without a name are skipped entirely and never turned into packages.
      if (cxsfVersionInfo.GetDisplayName() != null)
      {
        System.Diagnostics.Trace.WriteLine(string.Format(StringTable.GetString(289402230), cxsfVersionInfo.GetDisplayName(), cxsfVersionInfo.GetVersion(), gqgSystemID));
        // When the record's file is missing, the date stays at DateTime.MinValue instead of
        // failing.
        DateTime dtpVersionDate = new DateTime();
        FileInfo fiTemp = new FileInfo(cxsfVersionInfo.GetLocalPackage());
        if (fiTemp.Exists)
          dtpVersionDate = fiTemp.CreationTime;
        ProductDriver yiddAssembledPackage = (ProductDriver)Activator.CreateInstance(objAssembledPackageType, new object[] { cxsfVersionInfo, dtpVersionDate });
        // The id is set after construction because the constructor always resets it to Guid.Empty;
        // AddDriverPackages runs afterwards so it can read the id.
        yiddAssembledPackage.SetGuid(gqgSystemID);
        yiddAssembledPackage.AddDriverPackages();
        yiddAssembledPackage.Dump();
        gqgAssembledPackages.Add(yiddAssembledPackage);
      }
    }
    // An empty result is only traced, not raised; callers receive an empty array.
    if (gqgAssembledPackages.Count == 0)
    {
      System.Diagnostics.Trace.WriteLine(string.Format(StringTable.GetString(289402292), objAssembledPackageType.Name, gqgSystemID));
    }
    return gqgAssembledPackages.ToArray();
  }

  public System.Guid GetGuid()
  {
    return this.systemId;
  }

  protected void SetGuid(Guid gqgSystemUuid)
  {
    this.systemId = gqgSystemUuid;
  }

  protected ComClassInfo CreateDriverFile(Guid gqgSystemUuid, string strDirectoryPath, string strFileName, string strSupportFileName)
  {
    string strFilePath = System.IO.Path.Combine(strDirectoryPath, strFileName);
    string strFilePathSupport = System.IO.Path.Combine(strDirectoryPath, strSupportFileName);
    // Both the driver file and its support file must exist; otherwise null is returned and the
    // caller must handle it.
    if (!File.Exists(strFilePath))
    {
      System.Diagnostics.Trace.WriteLine(string.Format(StringTable.GetString(289406077), strFilePath));
      return null;
    }
    if (!File.Exists(strFilePathSupport))
    {
      System.Diagnostics.Trace.WriteLine(string.Format(StringTable.GetString(289406077), strFilePathSupport));
      return null;
    }

    FileVersionInfo fiudiVersionInfo = FileVersionInfo.GetVersionInfo(strFilePath);
    Version verDriverVersion = new Version(fiudiVersionInfo.FileMajorPart, fiudiVersionInfo.FileMinorPart, fiudiVersionInfo.FileBuildPart, fiudiVersionInfo.FilePrivatePart);
    // The version is read from the driver file, but the stored path is the support file's.
    ComClassInfo pkginfDriverPackage = new ComClassInfo(gqgSystemUuid, strFileName, strFilePathSupport, verDriverVersion, this);
    return pkginfDriverPackage;
  }
}
