using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Describes a driver by its id, name, key, version and package.
/// </summary>
public sealed class ComClassInfo : IEquatable<ComClassInfo>
{
    private Guid id;
    private string name;
    private Version version;
    private string key;
    private PackageNode package;

    /// <summary>
    /// Constructs a new driver description.
    /// </summary>
    /// <param name="driverGuid">Unique identifier for the driver.</param>
    /// <param name="name">Name of the driver.</param>
    /// <param name="key">Key of the driver.</param>
    /// <param name="version">Version of the driver.</param>
    /// <param name="package">Package the driver belongs to.</param>
    public ComClassInfo(Guid driverGuid, string name, string key, Version version, PackageNode package)
    {
        // The setters store each value as given and check nothing, so a null name, key, version or
        // package is accepted here.
        SetId(driverGuid);
        SetName(name);
        SetKey(key);
        SetVersion(version);
        SetPackage(package);
    }

    #region <<Class overrides>>

    public override string ToString()
    {
        // A null name or version is formatted as empty text, so a missing version prints as "Name
        // v".
        return String.Format("{0} v{1}", Name(), Version());
    }

    /// <summary>
    /// Equality goes by Key alone. Id, name, version, package and pairs are not compared. An
    /// instance whose key is null equals nothing, not even itself.
    /// </summary>
    public bool Equals(ComClassInfo other)
    {
        if (other == null)
        {
            return false;
        }
        if (Key() == null)
        {
            return false;
        }
        return Key().Equals(other.Key());
    }

    #endregion


    #region <<Field accessors>>

    /// <summary>
    /// Gets a Guid that uniquely identifies a driver.
    /// </summary>
    /// <returns>A Guid that uniquely identifies a driver.</returns>
    public Guid Id()
    {
        return this.id;
    }

    /// <summary>
    /// Sets a Guid that uniquely identifies a driver.
    /// </summary>
    /// <param name="value">A Guid that uniquely identifies a driver.</param>
    private void SetId(Guid value)
    {
        this.id = value;
    }

    /// <summary>
    /// Gets the name of the driver.
    /// </summary>
    public string Name()
    {
        return this.name;
    }

    /// <summary>
    /// Sets the name of the driver.
    /// </summary>
    /// <param name="value">The name of the driver.</param>
    private void SetName(string value)
    {
        this.name = value;
    }

    /// <summary>
    /// Gets the overall version of the driver.
    /// </summary>
    public Version Version()
    {
        return this.version;
    }

    /// <summary>
    /// Sets the overall version of the driver.
    /// </summary>
    /// <param name="value">The version of the driver.</param>
    private void SetVersion(Version value)
    {
        this.version = value;
    }

    /// <summary>
    /// Gets the key of the driver, used for equality.
    /// </summary>
    public string Key()
    {
        return this.key;
    }

    /// <summary>
    /// Sets the key of the driver.
    /// </summary>
    /// <param name="value">The key of the driver.</param>
    private void SetKey(string value)
    {
        this.key = value;
    }

    /// <summary>
    /// Gets the package the driver belongs to.
    /// </summary>
    public PackageNode Package()
    {
        return this.package;
    }

    /// <summary>
    /// Sets the package the driver belongs to.
    /// </summary>
    /// <param name="value">The package the driver belongs to.</param>
    public void SetPackage(PackageNode value)
    {
        // Unlike the other setters this one is public, so the package can change after construction
        // while the other fields stay fixed.
        this.package = value;
    }

    #endregion

    /// <summary>
    /// Pairs keep insertion order and duplicates are allowed.
    /// </summary>
    protected List<StringPair> pairs = new List<StringPair>();

    /// <summary>
    /// Gets the stored string pairs.
    /// </summary>
    public StringPair[] GetPairs()
    {
        // Returns a copy, so changing the array does not change the stored pairs.
        return this.pairs.ToArray();
    }


    #region <<Methods>>

    /// <summary>
    /// Adds a string pair.
    /// </summary>
    /// <param name="first">The first string of the pair.</param>
    /// <param name="second">The second string of the pair.</param>
    public void AddPair(string first, string second)
    {
        this.pairs.Add(new StringPair(first, second));
    }

    #endregion


}
