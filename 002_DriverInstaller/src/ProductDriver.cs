/*
 * Builds product nodes from installed package records. LoadDrivers finds the records related to a
 * system id, creates one instance of the given derived type per record that has a display name,
 * sets the system id, lets the derived class fill its files through AddDriverPackages, and logs
 * each result. The constructor copies name, product name, version and install date from the
 * record, and CreateDriverFile turns a file and its support file on disk into a ComClassInfo owned
 * by this node.
 */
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
  /// The system id starts empty; LoadDrivers sets it only after construction.
  /// </summary>
  protected ProductDriver(PackageRecord record, DateTime dtpTimeStamp)
  {
    this.SetGuid(Guid.Empty);
    this.name = record.GetDisplayName();
    this.productName = record.GetProductName();
    this.version = record.GetVersion();
    this.buildDate = record.GetInstallDate();
    this.fileDate = dtpTimeStamp;

    string strVersion = this.version.ToString();
    // Strips a trailing version from the display name, e.g. "Driver 1.2.0" with version 1.2.0
    // becomes "Driver"; TrimEnd with an empty array removes trailing white space.
    if (this.name.EndsWith(strVersion))
    {
      this.name = this.name.Substring(0, this.name.Length - strVersion.Length).TrimEnd(new char[0]);
    }
  }

  protected static PackageNode[] LoadDrivers(Guid systemId, Type assembledPackageType)
  {
    List<PackageNode> assembledPackages = new List<PackageNode>();
    string strSearchPattern = StringTable.GetString(289402182) + systemId.ToString() + StringTable.GetString(289402190);
    List<PackageRecord> records = new List<PackageRecord>();
    records.AddRange(PackageRecord.FindRelated(strSearchPattern));
    foreach (PackageRecord record in records)
    {
      if (record.GetDisplayName() != null)
      {
        System.Diagnostics.Trace.WriteLine(string.Format(StringTable.GetString(289402230), record.GetDisplayName(), record.GetVersion(), systemId));
        // When the local package file is missing, the file date stays at DateTime.MinValue.
        DateTime dtpVersionDate = new DateTime();
        FileInfo fiTemp = new FileInfo(record.GetLocalPackage());
        if (fiTemp.Exists)
          dtpVersionDate = fiTemp.CreationTime;
        // Activator.CreateInstance needs a public constructor on assembledPackageType taking a
        // PackageRecord and a DateTime, and the type must derive from ProductDriver for the cast
        // to succeed.
        ProductDriver assembledPackage = (ProductDriver)Activator.CreateInstance(assembledPackageType, new object[] { record, dtpVersionDate });
        // The id is set before AddDriverPackages so the derived code already sees it through
        // GetGuid.
        assembledPackage.SetGuid(systemId);
        assembledPackage.AddDriverPackages();
        assembledPackage.Dump();
        assembledPackages.Add(assembledPackage);
      }
    }
    if (assembledPackages.Count == 0)
    {
      System.Diagnostics.Trace.WriteLine(string.Format(StringTable.GetString(289402292), assembledPackageType.Name, systemId));
    }
    return assembledPackages.ToArray();
  }

  public System.Guid GetGuid()
  {
    return this.systemId;
  }

  protected void SetGuid(Guid systemId)
  {
    this.systemId = systemId;
  }

  protected ComClassInfo CreateDriverFile(Guid classId, string strDirectoryPath, string strFileName, string strSupportFileName)
  {
    string strFilePath = System.IO.Path.Combine(strDirectoryPath, strFileName);
    string strFilePathSupport = System.IO.Path.Combine(strDirectoryPath, strSupportFileName);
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

    FileVersionInfo fileVersionInfo = FileVersionInfo.GetVersionInfo(strFilePath);
    Version verDriverVersion = new Version(fileVersionInfo.FileMajorPart, fileVersionInfo.FileMinorPart, fileVersionInfo.FileBuildPart, fileVersionInfo.FilePrivatePart);
    return new ComClassInfo(classId, strFileName, strFilePathSupport, verDriverVersion, this);
  }
}
