/*
 * Keeps Entry objects in a dictionary keyed by each entry's column name. It can also return them
 * as an array ordered by each entry's own stored index rather than by key.
 */
using System;
using System.Collections;

public sealed class EntryCollection : DictionaryBase {
	public EntryCollection() {}
	public Entry this[string pColumn] {
		get {return (Entry) Dictionary[pColumn];}
		set {Dictionary[pColumn] = value;}
	}
	/// <summary>
	/// The key comes from the entry itself, so adding a second entry with the same column name
	/// throws, while the indexer setter replaces it.
	/// </summary>
	public void Add(Entry pItem) {Dictionary.Add(pItem.GetColumnName(), pItem);}
	public bool Contains(string pColumnName) {return Dictionary.Contains(pColumnName);}
	public bool ContainsKey(string pColumnName) {return Dictionary.Contains(pColumnName);}
	public bool ContainsEntry(Entry pEntry) {
		foreach(Entry mEntry in this.Dictionary.Values) {
			if (mEntry == pEntry) return true;
		}
		return false;
	}
	public void Remove(string pColumnName) {Dictionary.Remove(pColumnName);}
	public System.Collections.ICollection Keys {get{return Dictionary.Keys;}}
	public System.Collections.ICollection Values {get{return Dictionary.Values;}}
	/// <summary>
	/// Fills slot i with the entry whose GetIndex() is i, scanning all values for each slot.
	/// Indexes must therefore run from 0 to Count-1 without gaps; entries indexed 0, 2 and 3 throw
	/// at slot 1.
	/// </summary>
	public Entry[] GetOrderedEntries() {
		Entry[] mArray = new Entry[Count];
		for(int i=0; i<mArray.Length; i++) {
			foreach(Entry mEntry in Values) {
				if (mEntry.GetIndex() == i) {mArray[i]=mEntry; break;}
			}
			if (mArray[i] == null) throw new IndexOutOfRangeError(i);
		}
		return mArray;
	}
}
