/*
 * Wraps a native record handle whose fields are read and written by index through NativeMethods:
 * index 0 is the name, 1 to GetCount() are fields. With a ConfigurationSet attached, names resolve
 * to indexes by item position, and item types decide whether GetValueAt returns a string, stream
 * or integer; without one only index access works and reads come back as strings. Native calls
 * report failure with a non-zero result, which ComExceptionFactory turns into an exception.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;

// Maps an OU connection
[DefaultMember("Item")]
public sealed class PropertyStore : NativeHandle {
	/// <summary>
	/// Supplies field names and types, plus the context used for storage access and temp-file
	/// cleanup; it is null for stores made by FromHandle or the public constructors.
	/// </summary>
	ConfigurationSet mOU;
	/// <summary>
	/// Set through SetDirty and cleared by any write to the name; while it is set, formatting
	/// yields an empty string.
	/// </summary>
	bool mLazyLoaded;
	// Create an OU with pCapacity fields
	public PropertyStore(int pCapacity) : this((IntPtr) NativeMethods.OuCreateBuffer(checked((uint) pCapacity), 0), true, null) {}
	// Create an OU and directly populate it with pValues.
	public PropertyStore(params object[] pValues): this(pValues.Length) {
		// With no ConfigurationSet, each value is stored by its runtime type into field i+1, so
		// ("a", 5) puts a string in field 1 and an int in field 2.
		for(int i=0; i<pValues.Length; i++) {
			SetValueAt(i+1, pValues[i]);
		}
	}

	internal PropertyStore(IntPtr pOU, bool pOwner, ConfigurationSet pMyOU) : base(pOU, pOwner) {
		mOU = pMyOU;
	}
	protected internal void SetDirty(bool pValue) {mLazyLoaded = pValue;}
	protected internal bool IsDirty() {return mLazyLoaded;}
	// Get how many values are in the OU (being 1 the key)
	public int GetCount() {return checked((int)NativeMethods.OuGetCount((int) this.handle));}
	// Get name
	public string GetName() {return GetString(0);}
	// Set name
	public void SetName(string pValue) {SetString(0, pValue);}			
	// Get Value using field name
	public object GetValueByName(string pName) {
		int mIndex = GetFieldIndex(pName);
		return GetValueAt(mIndex);
	}
	public void SetValueByName(string pName, object pValue) {
		int mIndex = GetFieldIndex(pName);
		SetValueAt(mIndex, pValue);
	}
	// Get Value using field order
	// 0 - Name
	// 1-n - Fields. Value depends on type
	public object GetValueAt(int pIndex) {
		// Index 0 is always read as a string. Field types come from item pIndex-1: a stream-typed
		// field yields null when empty, or otherwise a HandleStream on this store. Any type other
		// than string or stream is read as an int, where the int.MinValue marker becomes null.
		if (pIndex == 0)  return GetString(0);
		Type mType = null;
		if (mOU != null) {
			CheckIndex(pIndex);
			mType = mOU.GetItems().GetItem(pIndex-1).GetValueType();
		}
		if (mType == null || mType == typeof(string)) return GetString(pIndex);
		if (mType == typeof(System.IO.Stream)) {
			// Image
			if (IsEmpty(pIndex)) return null;
			return new HandleStream(this, pIndex);
		} else {
			// Integer
			int? mResult = GetNullableInt(pIndex);
			if (!mResult.HasValue) return null;
			return mResult.Value;
		}
	}
	/// <summary>
	/// Null in a field writes the int empty marker whatever the field's type. Ints and shorts go
	/// through SetInt and streams through a temp file; anything else is stored as ToString(), so a
	/// DateTime is kept in the current culture's format.
	/// </summary>
	public void SetValueAt(int pIndex, object pValue) {
		if (pIndex == 0) {
			if (pValue == null) pValue = string.Empty;
			SetString(0, pValue.ToString());
		} else {
			if (pValue == null) {
				SetNullableInt(pIndex, null);
			} else {
				Type mType = pValue.GetType();
				// Convert widens a boxed short, which an (int) unbox would reject.
				if (mType == typeof(int) || mType == typeof(short)) {
					SetInt(pIndex, Convert.ToInt32(pValue));
				} else if (mType.IsSubclassOf(typeof(System.IO.Stream))) {
					SetStream(pIndex, (System.IO.Stream) pValue);
				} else {
					SetString(pIndex, pValue.ToString());
				}
			}
		}
	}

	/// <summary>
	/// The result has no ConfigurationSet, so name-based calls on it throw
	/// InvalidOperationException.
	/// </summary>
	public static PropertyStore FromHandle(IntPtr pOU, bool pOwner) {return new PropertyStore(pOU, pOwner, null);}
	/// <summary>
	/// A non-zero result still throws, after the handle has already been cleared.
	/// </summary>
	public void Close() {
		// This calls the destroy routine, not an error query; the handle is forgotten, so no later
		// use or Dispose touches the freed handle.
		uint mResult = NativeMethods.OuDestroy((int) this.handle);
		this.handle = IntPtr.Zero;
		if (mResult != 0) throw ComExceptionFactory.GetError(mResult);
	}

	public bool IsEmpty(int pIndex) {
		CheckIndex(pIndex);
		return NativeMethods.OuIsNullField((int) this.handle, checked((uint) pIndex));
	}
	public bool IsEmptyByName(string pName) {
		int mIndex = GetFieldIndex(pName);
		return IsEmpty(mIndex);
	}
	public int GetLength(int pIndex) {
		CheckIndex(pIndex);
		return checked((int)NativeMethods.OuGetLength((int) this.handle, (uint) pIndex));
	}
	public int GetLengthByName(string pName) {
		int mIndex = GetFieldIndex(pName);
		return GetLength(mIndex);
	}
	// Gets an integer value. Returns 0 if the string isn't convertable to an Integer.
	public int GetInt(int pIndex) {
		CheckIndex(pIndex);
		int mResult = NativeMethods.OuGetValueInt((int) this.handle, (uint) pIndex);
		// int.MinValue is the native empty marker. Mapping it to 0 makes an empty field and a
		// stored 0 read the same; GetNullableInt keeps them apart.
		if (mResult == int.MinValue) return 0;
		return mResult;
	}
	public int GetIntByName(string pName) {
		int mIndex = GetFieldIndex(pName);
		return GetInt(mIndex);
	}
	// Returns null if the OU isn't integer
	public int? GetNullableInt(int pIndex) {
		CheckIndex(pIndex);
		int mResult = NativeMethods.OuGetValueInt((int) this.handle, (uint) pIndex);
		if (mResult == int.MinValue) return null;
		return mResult;
	}
	public int? GetNullableIntByName(string pName) {
		int mIndex = GetFieldIndex(pName);
		return GetNullableInt(mIndex);
	}
	public void SetInt(int pIndex, int pValue) {
		CheckIndex(pIndex);
		// Writing int.MinValue here reads back as empty, since it is the marker.
		uint mResult = NativeMethods.OuSetValueInt((int) this.handle, (uint) pIndex, pValue);
		if (mResult != 0) throw ComExceptionFactory.GetError(mResult);
	}
	public void SetIntByName(string pName, int pValue) {
		int mIndex = GetFieldIndex(pName);
		SetInt(mIndex, pValue);
	}
	public void SetNullableInt(int pIndex, int? pValue) {
		CheckIndex(pIndex);
		uint mResult = NativeMethods.OuSetValueInt((int) this.handle, (uint) pIndex, pValue == null ? int.MinValue : pValue.Value);
		if (mResult != 0) throw ComExceptionFactory.GetError(mResult);
	}
	public void SetNullableIntByName(string pName, int? pValue) {
		int mIndex = GetFieldIndex(pName);
		SetNullableInt(mIndex, pValue);
	}

	/// <summary>
	/// Probes with an empty buffer and size 0. A 234 result makes it grow the buffer to the
	/// reported size plus one and ask again; any other non-zero result throws.
	/// </summary>
	public string GetString(int pIndex) {
		CheckIndex(pIndex);
		StringBuilder mBuffer = new StringBuilder(string.Empty);
		uint mSize = 0;
		uint mResult = NativeMethods.OuGetValueString((int) this.handle, (uint) pIndex, mBuffer, ref mSize);
		if (mResult == 234) {
			mBuffer.Capacity = checked((int)++mSize);	// One extra character for the \0
			mResult = NativeMethods.OuGetValueString((int) this.handle, (uint) pIndex, mBuffer, ref mSize); 
		}
		if (mResult != 0) throw ComExceptionFactory.GetError(mResult);
		return mBuffer.ToString();
	}
	
	public string GetStringByName(string pName) {
		int mIndex = GetFieldIndex(pName);
		return GetString(mIndex);
	}

	/// <summary>
	/// Storing at index 0 also clears the lazy-load flag, so a later FormatToString formats again.
	/// </summary>
	public void SetString(int pIndex, string pValue) {
		CheckIndex(pIndex);
		if (pValue == null) pValue = string.Empty;	// Can no set a null string
		uint mResult = NativeMethods.OuSetValueString((int) this.handle, (uint) pIndex, pValue);
		if (mResult != 0) throw ComExceptionFactory.GetError(mResult);
		if (pIndex == 0) SetDirty(false);		// Considered being lazy loaded only the name field
	}
	public void SetStringByName(string pName, string pValue) {
		int mIndex = GetFieldIndex(pName);
		SetString(mIndex, pValue);
	}

	/// <summary>
	/// Writes a field's content to pPath; an empty field creates no file. The normal path copies in
	/// 512-byte chunks until a read returns fewer than 512 bytes, so 1,100 bytes are read as 512,
	/// 512 and 76. Both streams are closed in finally, even on failure.
	/// </summary>
	public void SaveToFile(int pIndex, string pPath) {
		const string USERNAME_KEY = "Security\\UserName";
		const string IMAGE_KEY = "IMAGE";
		const string STORAGE_TABLE = "FD";
		if (string.IsNullOrEmpty(pPath)) throw new ArgumentNullException("pPath");
		// The IMAGE lookup is tested last, so it runs, and throws for a missing IMAGE field, only
		// when the record's single table is FD.
		IList<ParameterInfo> mTables = mOU != null ? mOU.GetTables() : null;
		// A record whose only table is FD keeps its IMAGE field in structured storage, so it
		// is copied storage-to-storage under the user's name instead of streamed.
		if (mTables != null && mTables.Count == 1 && mTables[0].GetName() == STORAGE_TABLE && pIndex == GetFieldIndex(IMAGE_KEY)) {
			if (!mOU.GetContext().IsStorageEnabled()) throw new NotSupportedException("Storage access is not enabled.");
			if (mOU.GetContext().GetStoragePath() == null) throw new NotSupportedException("Storage path is not configured.");
			if (GetFieldIndex(USERNAME_KEY) <= 0) throw new NotSupportedException("User name field not found.");
			// Copies the storage named by the record's user-name field out of the configured
			// storage file into pPath.
			ExtractStorage(mOU.GetContext().GetStoragePath(), GetStringByName(USERNAME_KEY), pPath);
			return;
		}
		if (!IsEmpty(pIndex)) {
			Stream ImageStream = null, ImageFileStream = null;
			try {
				ImageStream = new HandleStream(this, pIndex);
				ImageFileStream = new FileStream(pPath, FileMode.Create, FileAccess.Write);

				int HowMuch = 512;
				Byte[] NextChunk = new Byte[HowMuch];

				while (HowMuch == NextChunk.Length) {
					if ((HowMuch = ImageStream.Read(NextChunk, 0, NextChunk.Length)) > 0) {
						// write image from chunks
						ImageFileStream.Write(NextChunk, 0, HowMuch);
					}
				}
			} finally {
				if (ImageStream != null) ImageStream.Close();
				if (ImageFileStream != null) ImageFileStream.Close();
			}
		}
	}
	public void SaveToFileByName(string pName, string pPath) {
		int mIndex = GetFieldIndex(pName);
		SaveToFile(mIndex, pPath);
	}

	public Stream GetStream(int pIndex) {
		CheckIndex(pIndex);
		if (!IsEmpty(pIndex)) return new HandleStream(this, pIndex);
		return null;
	}
	public Stream GetStreamByName(string pName) {
		int mIndex = GetFieldIndex(pName);
		return GetStream(mIndex);
	}

	public void SetFilePath(int pIndex, string pPath) {
		CheckIndex(pIndex);
		if (string.IsNullOrEmpty(pPath)) throw new ArgumentNullException("pPath");
		uint mResult = NativeMethods.OuSetValueStreamFromFile((int)this.handle, (uint) pIndex, pPath); 
		if (mResult != 0) throw ComExceptionFactory.GetError(mResult);
	}
	public void SetFilePathByName(string pName, string pPath) {
		int mIndex = GetFieldIndex(pName);
		SetFilePath(mIndex, pPath);
	}
	/// <summary>
	/// Null clears the field by passing a null path. Otherwise the stream is copied from its
	/// current position into a temp file, which is closed before the native call so that it is
	/// complete and not held open. The temp file is then deleted; if deleting fails and a
	/// ConfigurationSet is attached, it is queued on the context for later deletion.
	/// </summary>
	public void SetStream(int pIndex, Stream pStream) {
		CheckIndex(pIndex);
		if (pStream == null) {
			uint mResult = NativeMethods.OuSetValueStreamFromFile((int)this.handle, (uint) pIndex, null);
			if (mResult != 0) throw ComExceptionFactory.GetError(mResult);
		} else {
			FileStream mStream = null;
			string mTempPath = Path.GetTempFileName();
			try {
				// FileMode.Truncate works because GetTempFileName has already created the empty
				// file.
				mStream = new FileStream(mTempPath, FileMode.Truncate, FileAccess.Write); 
				byte[] mBuffer = new byte[512];
				int mRead;
				while((mRead = pStream.Read(mBuffer, 0, mBuffer.Length))>0) {
					mStream.Write(mBuffer, 0, mRead);
				}
				mStream.Close();
				mStream = null;
				uint mResult = NativeMethods.OuSetValueStreamFromFile((int)this.handle, (uint) pIndex, mTempPath); 
				if (mResult != 0) throw ComExceptionFactory.GetError(mResult);
			} finally {
				if (mStream != null) mStream.Close();
				if (File.Exists(mTempPath)) {
					try {
						File.Delete(mTempPath);
					} catch(IOException) {
						// Take advantage of this failure to delete the file when attempting to delete it next time.
						if (mOU != null) mOU.GetContext().AddPathToDelete(mTempPath);
					}
				}
			}
		}
	}
	public void SetStreamByName(string pName, Stream pStream) {
		int mIndex = GetFieldIndex(pName);
		SetStream(mIndex, pStream);
	}

	public override string ToString() {return FormatToString(null);}
	/// <summary>
	/// A provider is used only when it is a NativeHandle, whose handle is passed; any other
	/// provider, or null, passes 0. A 234 result retries with a buffer one larger than the reported
	/// size.
	/// </summary>
	public string FormatToString(IFormatProvider pProvider) {
		if (IsDirty()) return string.Empty;		// Ignore OUs which haven't been load
		NativeHandle mFormatConnection = pProvider as NativeHandle;
		int mHFormat = (mFormatConnection == null ? 0 : (int) mFormatConnection.handle);
		StringBuilder mBuffer = new StringBuilder(string.Empty);
		uint mSize = 1;
		uint mRet = NativeMethods.OuFormat(mHFormat, (int) this.handle, mBuffer, ref mSize);
		if (mRet == 234) {
			mSize++;
			mBuffer = new StringBuilder(Convert.ToInt32(mSize));
			mRet = NativeMethods.OuFormat(mHFormat, (int) this.handle, mBuffer, ref mSize);
		}
		if (mRet != 0) throw ComExceptionFactory.GetError(mRet);
		return mBuffer.ToString();
	}
	public string Format(string pFormat) {return FormatWithProvider(pFormat, null);}
	/// <summary>
	/// A null format gives the plain formatting and an empty one gives empty text. Otherwise
	/// pFormat is written as the name for one FormatToString, and the old name is restored in
	/// finally. Since writing the name clears the lazy-load flag, a store marked lazy is formatted
	/// here and stays unmarked afterward.
	/// </summary>
	public string FormatWithProvider(string pFormat, IFormatProvider pProvider) {
		if (pFormat == null) return FormatToString(pProvider);
		if (pFormat.Length == 0) return string.Empty;

		string mName = (string) GetValueAt(0);
		try {
			SetName(pFormat);
			return FormatToString(pProvider);
		} finally {
			SetName(mName);
		}
	}

	/// <summary>
	/// Opens the root storage file while denying others write access, opens the named sub-storage
	/// exclusively, and creates pTargetPath as a new storage. It then copies the whole sub-storage
	/// and commits. The three COM objects are released in reverse order in finally blocks, and
	/// failed HRESULTs from the open and create calls are thrown through Marshal.
	/// </summary>
	private static void ExtractStorage(string pStoragePath, string pStorageName, string pTargetPath) {
		NativeApi.StorageMode mMode = NativeApi.StorageMode.ShareDenyWrite;
		ComObjectHandle mRoot;
		int mResult = NativeApi.OpenStorage(pStoragePath, IntPtr.Zero, (uint) mMode, IntPtr.Zero, 0, out mRoot);
		if (mResult != 0) Marshal.ThrowExceptionForHR(mResult);
		try {
			mMode = NativeApi.StorageMode.ShareExclusive;
			ComObjectHandle mSource = mRoot.OpenStorage(pStorageName, IntPtr.Zero, (uint) mMode, IntPtr.Zero, 0);
			try {
				mMode = NativeApi.StorageMode.Create | NativeApi.StorageMode.ShareExclusive | NativeApi.StorageMode.ReadWrite;
				ComObjectHandle mTarget;
				mResult = NativeApi.CreateStorage(pTargetPath, (uint) mMode, 0, out mTarget);
				if (mResult != 0) Marshal.ThrowExceptionForHR(mResult);
				try {
					mSource.CopyTo(0, IntPtr.Zero, IntPtr.Zero, mTarget);
					mTarget.Commit(0);
				} finally {
					Marshal.ReleaseComObject(mTarget);
				}
			} finally {
				Marshal.ReleaseComObject(mSource);
			}
		} finally {
			Marshal.ReleaseComObject(mRoot);
		}
	}

	/// <summary>
	/// Matches item names in a linear, case-sensitive search and returns the position plus one
	/// because index 0 is the name, so the second item gives 2. An unknown name throws
	/// ArgumentOutOfRangeException, and a missing ConfigurationSet throws
	/// InvalidOperationException.
	/// </summary>
	private int GetFieldIndex(string pName) {
		if (mOU == null) throw new InvalidOperationException();
		ItemCollection mItems = mOU.GetItems();
		for(int i=0; i<mItems.Count; i++) {
			if (mItems.GetItem(i).GetName() == pName) return i+1;
		}
		throw new ArgumentOutOfRangeException("pName");
	}

	/// <summary>
	/// Accepts 0 to GetCount() inclusive, asking the native side for the count on every call.
	/// </summary>
	private void CheckIndex(int pIndex) {
		if (pIndex < 0 || pIndex > GetCount()) throw new ArgumentOutOfRangeException("pIndex");
	}
}
