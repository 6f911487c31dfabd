using System;
using SourceGrid;

/// <summary>
///  EventArgs based on a cell Range and a Region
/// </summary>
public sealed class RangeChangedArgs : EventArgs
{
	private RangeRegion m_oldRange;
	private RangeRegion m_newRange;

	/// <summary>
	///  Init with Range
	/// </summary>
	/// <param name="oldRange"></param>
	/// <param name="newRange"></param>
	public RangeChangedArgs(Range oldRange, Range newRange)
	{
		// An empty range leaves its region null, so OldRegion and NewRegion can return null and
		// callers must check for it.
		if (oldRange.IsEmpty() == false)
			m_oldRange = new RangeRegion(oldRange);
		if (newRange.IsEmpty() == false)
			m_newRange = new RangeRegion(newRange);
	}

	/// <summary>
	///  Init with RangeRegion
	/// </summary>
	/// <param name="oldRange"></param>
	/// <param name="newRange"></param>
	public RangeChangedArgs(RangeRegion oldRange, RangeRegion newRange)
	{
		// The regions are stored as given, null included, with no emptiness check.
		m_oldRange = oldRange;
		m_newRange = newRange;
	}

	///<summary>Old range</summary>
	public RangeRegion OldRegion()
	{
		return m_oldRange;
	}

	///<summary>New range</summary>
	public RangeRegion NewRegion()
	{
		return m_newRange;
	}
}
