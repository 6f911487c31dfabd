/*
 * Holds a named, versioned node of a package tree: its description, build and file dates, a list
 * of ComClassInfo files and a list of child nodes, all filled in by derived classes because the
 * protected constructor sets nothing. Lookups scan the file list by class id, one of them also
 * checking a file path on disk, and Dump writes the node and its whole subtree to Trace with
 * nested indentation. Equality and the string form both rest on name and version.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System;
using System.IO;

public class PackageNode : IEquatable<PackageNode>
{
  protected string name;
  protected Version version;
  protected string label;
  protected string description;
  protected DateTime buildDate;
  protected DateTime fileDate;
  protected List<ComClassInfo> files = new List<ComClassInfo>();
  protected List<PackageNode> children = new List<PackageNode>();

  protected PackageNode()
  {
  }
  public string GetName()
  {
    return this.name;
  }

  public Version GetVersion()
  {
    return this.version;
  }

  public string GetDescription()
  {
    return this.description;
  }

  public DateTime GetBuildDate()
  {
    return this.buildDate;
  }

  public DateTime GetFileDate()
  {
    return this.fileDate;
  }

  /// <summary>
  /// Returns a copy of the list, so callers cannot add or remove files of the node; each call
  /// allocates a new array.
  /// </summary>
  public ComClassInfo[] GetFiles()
  {
    return this.files.ToArray();
  }

  public PackageNode[] GetChildren()
  {
    return this.children.ToArray();
  }

  public virtual void Dump()
  {
    Trace.WriteLine(string.Format(StringTable.GetString(289375212), this));
    Trace.Indent();
    {
      Trace.WriteLine(string.Format(StringTable.GetString(289374725), this.GetDescription()));
      Trace.WriteLine(string.Format(StringTable.GetString(289374776), this.GetBuildDate()));
      Trace.WriteLine(string.Format(StringTable.GetString(289374803), this.GetFileDate()));
      foreach (ComClassInfo pkgDriverPackage in this.GetFiles())
      {
        Trace.WriteLine(string.Format(StringTable.GetString(289374838), pkgDriverPackage));
      }
      // Each child gets one extra indent on top of the one opened above, and the child's own Dump
      // adds another, so output deepens with every level of the tree.
      foreach (PackageNode child in this.GetChildren())
      {
        Trace.Indent();
        {
          child.Dump();
        }
        Trace.Unindent();
      }
    }
    Trace.Unindent();
  }

  public virtual bool IsCompatibleWith(PackageNode newProduct)
  {
    // Uses reference comparison, not Equals: only the same instance or null counts as compatible,
    // unless a derived class overrides this.
    return (newProduct == this) || (newProduct == null);
  }

  /// <summary>
  /// Returns null when the path is null, the file does not exist, or no entry with classId passes
  /// DriverFileHelper.IsSameFile; an id match with a different file is logged and the scan goes on
  /// to later entries.
  /// </summary>
  public virtual ComClassInfo FindFileAtPath(Guid classId, string strPackageFile)
  {
    if (strPackageFile == null)
      return null;

    Trace.WriteLine(string.Format(StringTable.GetString(289374825), classId, strPackageFile));
    Trace.Indent();
    // The finally block undoes the Indent on every exit, including the early returns.
    try
    {
      FileInfo fiPackage = new FileInfo(strPackageFile);
      if (!fiPackage.Exists)
      {
        Trace.WriteLine(string.Format(StringTable.GetString(289374929), strPackageFile));
        return null;
      }
      for (int numSubdriverIndex = 0; numSubdriverIndex < this.GetFiles().Length; numSubdriverIndex++)
      {
        ComClassInfo pkgCurrentTested = this.GetFiles()[numSubdriverIndex];
        if (pkgCurrentTested.Id() == classId)
        {
          Trace.WriteLine(string.Format(StringTable.GetString(289375544), pkgCurrentTested.Key()));
          if (DriverFileHelper.IsSameFile(strPackageFile, pkgCurrentTested.Key()))
          {
            Trace.WriteLine(StringTable.GetString(289375579));
            return pkgCurrentTested;
          }
          else
            Trace.WriteLine(StringTable.GetString(289375596));
        }
      }
      Trace.WriteLine(StringTable.GetString(289375641));
      return null;
    }
    finally
    {
      Trace.Unindent();
    }
  }

  /// <summary>
  /// Returns the first file whose Id equals classId, or null; unlike FindFileAtPath it does not
  /// touch the disk.
  /// </summary>
  public virtual ComClassInfo FindFileById(Guid classId)
  {
    for (int numSubdriverIndex = 0; numSubdriverIndex < this.GetFiles().Length; numSubdriverIndex++)
    {
      ComClassInfo pkgCurrentTested = this.GetFiles()[numSubdriverIndex];
      if (pkgCurrentTested.Id() == classId)
      {
        return pkgCurrentTested;
      }
    }
    return null;
  }

  public override string ToString()
  {
    // A node without a version prints as its bare name.
    if (this.GetVersion() == null)
      return this.GetName();
    else
      return string.Format(StringTable.GetString(289375228), this.GetName(), this.GetVersion());
  }

  // Implements IEquatable<PackageNode> based on name and version
  public bool Equals(PackageNode other)
  {
    // Version's == compares components, so two nodes with equal names and both versions null are
    // also equal.
    if (other == null)
      return false;
    else
      return (this.GetName() == other.GetName()) && (this.GetVersion() == other.GetVersion());
  }
}
