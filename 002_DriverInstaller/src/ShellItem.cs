using System;
using System.Collections.Generic;
using System.Reflection;
using System.Text;

[DefaultMember("Item")]
public sealed class ShellItem : NamedEntry
{
    #region <<Private variables>>
    private string location;
    #endregion


    #region <<Construction / Destruction>>
    /// <summary>
    /// Creates a new entry
    /// </summary>
    /// <param name="keyName">The name of the entry</param>
    /// <param name="productCode">The product the entry applies to, stored as its location</param>
    public ShellItem(string keyName, string productCode)
        : this(keyName, productCode, null, EntryKind.Default)
    {
    }

    /// <summary>
    /// Creates a new entry
    /// </summary>
    /// <param name="keyName">The name of the entry</param>
    /// <param name="productCode">The product the entry applies to, stored as its location</param>
    /// <param name="userSid">The user SID of the entry</param>
    /// <param name="type">The kind of the entry</param>
    public ShellItem(string keyName, string productCode, string userSid, EntryKind type)
        : base( keyName, userSid, type)
    {
        // Both null and empty names are rejected.
        if (String.IsNullOrEmpty(keyName))
        {
            throw new ArgumentNullException("neutralName");
        }

        location = productCode;
    }
    #endregion

    #region <<Public Methods>>

    /// <summary>
    /// This method gets all entries
    /// </summary>
    /// <returns>Sequence of entries</returns>
    public static IEnumerable<ShellItem> Enumerate()
    {
        // With no filters, every entry the native enumeration returns is yielded.
        return EnumerateFiltered(null, null, null, EntryKind.Default, EntryFlags.GetAllEntries);
    }

    /// <summary>
    /// This method gets the entries that match the given filters
    /// </summary>
    /// <param name="nameFilter">
    /// If not null, then only entries whose name equals this value are returned
    /// </param>
    /// <param name="productCodeFilter">Product filter passed to the native enumeration</param>
    /// <param name="userSidFilter">User SID filter passed to the native enumeration</param>
    /// <param name="contextFilter">Context filter passed to the native enumeration</param>
    /// <param name="stateFilter">State filter passed to the native enumeration</param>
    /// <returns>Sequence of entries</returns>
    public static IEnumerable<ShellItem> EnumerateFiltered(
        string nameFilter, 
        string productCodeFilter,
        string userSidFilter, 
        EntryKind contextFilter,
        EntryFlags stateFilter)
    {
        //set initial buffer size
        var nameBuffer = new StringBuilder(40);
        // The buffers are reused for each index. Only the user SID buffer grows, and its larger
        // capacity carries into later calls.
        var productCodeBuffer = new StringBuilder(40);
        var userSidBuffer = new StringBuilder(40);
        uint index = 0;

        while (true)
        {
            // The capacity goes in, and the call writes back the size it needs.
            uint userSidCapacity = (uint)userSidBuffer.Capacity;
            EntryKind resultContext;

            //Call the enumeration function
            uint resultCode = NativeApi.EnumerateEntries(productCodeFilter, userSidFilter, contextFilter, (uint)stateFilter, index,
                nameBuffer, productCodeBuffer, out resultContext, userSidBuffer, ref userSidCapacity);

            //Check the return value
            if (resultCode == 234)
            {
                //The buffer is too small so allocate more space and call again.
                userSidBuffer.Capacity = (int)++userSidCapacity;
                // There is only one retry. A reported 100 becomes capacity 101. If this call still
                // fails, its code is handled below.
                resultCode = NativeApi.EnumerateEntries(productCodeFilter, userSidFilter, contextFilter, (uint)stateFilter, index,
                    nameBuffer, productCodeBuffer, out resultContext, userSidBuffer, ref userSidCapacity);
            }

            //No more entries
            if (resultCode == 259)
            {
                // This method is a lazy iterator, so native calls run only as items are requested,
                // and the sequence ends at this code.
                yield break;
            }

            if (resultCode != 0)
            {
                // Any other nonzero code throws during iteration, after the earlier entries have
                // already been yielded.
                throw ComExceptionFactory.GetError(resultCode);
            }

            string currentName = nameBuffer.ToString();
            // The name filter is applied here, not in the native call, so every entry is still
            // read. The comparison is ordinal and case-sensitive.
            if (nameFilter == null || nameFilter == currentName)
            {
                yield return new ShellItem(nameBuffer.ToString(), productCodeBuffer.ToString(),
                    userSidBuffer.ToString(), resultContext);
            }

            // The index advances for every entry read, matched or not, so it keeps the native
            // position.
            index++;
        }
    }

    /// <summary>
    /// Returns the name of the entry.
    /// </summary>
    /// <returns>Name as string</returns>
    public string Name()
    {
        // Return the characteristic
        return GetName();
    }

    /// <summary>
    /// Returns the location stored with the entry.
    /// </summary>
    /// <returns>Location as string</returns>
    public string Location()
    {
        // Return the characteristic
        return location;
    }
    #endregion

    #region <<Properties>>

    /// <summary>
    /// Gets whether the entry has the Translated flag.
    /// </summary>
    public override bool IsAvailable()
    {
        // Return the characteristic
        return (Attributes() & EntryFlags.Translated) != 0;
    }

    /// <summary>
    /// Gets whether the entry has the Detected flag.
    /// </summary>
    public bool IsSuperseded()
    {
        // Return the characteristic
        return (Attributes() & EntryFlags.Detected) != 0;
    }

    /// <summary>
    /// Gets whether the entry has the BuildEntry flag.
    /// </summary>
    public bool IsObsoleted()
    {
        // Return the characteristic
        return (Attributes() & EntryFlags.BuildEntry) != 0;
    }


    /// <summary>
    /// Gets the item count value of the entry.
    /// </summary>
    internal override int GetItemCount()
    {
        // 1 << 30 is 1073741824, the same for every entry.
        return (1 << (30));
    }

    /// <summary>
    /// This property is used to determine the flags of the entry
    /// </summary>
    public EntryFlags Attributes()
    {
        // Get the characteristic and convert it to the flags type
        string val = GetValue(StringTable.GetString(289389383));
        // Flags are stored as decimal text. int.Parse throws on a null or non-numeric value, for
        // example when GetValue returns null.
        return (EntryFlags)int.Parse(val, System.Globalization.CultureInfo.InvariantCulture.NumberFormat);
    }

    /// <summary>
    /// This property gets the description of the entry.
    /// </summary>
    public string Description()
    {
        return GetValue(StringTable.GetString(289356294));
    }

    /// <summary>
    /// This property gets the owner of the entry.
    /// </summary>
    public string Owner()
    {
        return GetValue(StringTable.GetString(289356337));
    }

    /// <summary>
    /// This property gets the modification time of the entry.
    /// </summary>
    public DateTime ModifiedDate()
    {
        // Read out the property
        try
        {
            // Return the time
            return DateTime.ParseExact(GetValue(StringTable.GetString(289383014))
                , "yyyyMMddHHmmss", System.Globalization.CultureInfo.InvariantCulture);
        }
        // Handle error while parsing
        catch (FormatException)
        {
            // A value that is not exactly 14 digits in the yyyyMMddHHmmss form gives MinValue. A
            // null value throws ArgumentNullException, which is not caught.
            return DateTime.MinValue;
        }
    }

    /// <summary>
    /// This property indicates whether the entry is enabled.
    /// </summary>
    public bool IsEnabled()
    {
        // The match is exact and case-sensitive, so "True" or null gives false.
        const string yesVal = "true";
        // Return the Bool value
        return (this.GetValue(StringTable.GetString(289356369))) == yesVal;
    }

    /// <summary>
    /// This property gets the comment of the entry.
    /// </summary>
    public string Comment()
    {
        return GetValue(StringTable.GetString(289382839));
    }

    /// <summary>
    /// This property contains an optional URL of the entry
    /// </summary>
    public Uri Uri()
    {
        // Read out the value 
        var value = GetValue(StringTable.GetString(289356365));

        // Check for data
        if (!string.IsNullOrEmpty(value))
        {
            try
            {
                // Only absolute URIs are accepted. A malformed value returns null, the same as a
                // missing one.
                return new Uri(value);
            }
            // Handle error while creating URL 
            catch (UriFormatException)
            {
            }
        }
        return null;
    }
    #endregion

    #region <<Native interface>>

    /// <summary>
    /// Reads out a property value of the entry.
    /// </summary>
    /// <param name="property">Property string</param>
    /// <returns>Property value as string</returns>
    public override string GetValue(string property)
    {
        // Initialize the buffer with a value.
        var buffer = new StringBuilder(string.Empty);
        // A zero length makes the first call report the size it needs. For example, a reported 40
        // gives capacity 41 for the retry.
        uint length = 0;

        // Read out the kind of the entry.
        uint result;
        // These three kinds are queried by name, location, version and kind. All other kinds are
        // queried by name only.
        if ((this.GetKind() == EntryKind.OriginalStrings) || (this.GetKind() == EntryKind.TeamStrings) || (this.GetKind() == EntryKind.WinApis))
        {
            result = NativeApi.GetEntryProperty(this.Name(), this.Location(), this.GetUserSid(), this.GetKind(), property, buffer, ref length);
            if (result == 234)
            {
                buffer.Capacity = (int)++length;
                result = NativeApi.GetEntryProperty(this.Name(), this.Location(), this.GetUserSid(), this.GetKind(), property, buffer, ref length);
            }
        }

        else
        {
            result = NativeApi.GetEntryPropertyByCode(this.Name(), property, buffer, ref length);
            // Grow buffer if the previous value was too small.
            if (result == 234)
            {
                //Expand and try again.
                buffer.Capacity = (int)++length;
                result = NativeApi.GetEntryPropertyByCode(this.Name(), property, buffer, ref length);
            }
        }

        // Return NULL if the call fails.
        if (result != 0)
        {
            // Any failure, including a failed retry, returns null, so callers must handle a
            // missing value.
            return null;
        }
        return buffer.ToString();
    }
    #endregion
}
