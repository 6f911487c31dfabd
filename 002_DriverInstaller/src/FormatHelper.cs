/*
 * Turns .NET values into literals of the DataTable expression language, builds filter strings from
 * them, and evaluates expressions through Compute on a shared empty table. Every filter builder,
 * ComputeExpression and placeholder substitution route values through FormatValue, so the types it
 * accepts bound what they accept. Two table helpers derive lists from data: the sorted distinct
 * values of one column, and rows sampled at fixed month intervals.
 */
using System;
using System.Globalization;
using System.Data;
using System.Text.RegularExpressions;

public sealed class FormatHelper {
	/// <summary>
	/// Has no columns or rows, so an expression computed on it can use only literals and functions;
	/// column names must be substituted beforehand.
	/// </summary>
	static DataTable mDummyTable = new DataTable();

	#region Functions
	/// <summary>
	/// Dates are written as invariant date literals, e.g. 2020/03/05 14:07:09 becomes #03/05/2020
	/// 14:07:09#, which the expression parser reads the same under any culture.
	/// </summary>
	public static string FormatDate(DateTime pValue) {return "#" + pValue.ToString("MM/dd/yyyy HH:mm:ss", CultureInfo.InvariantCulture) + "#";}
	public static string FormatInt(int pValue) {return pValue.ToString(System.Globalization.CultureInfo.InvariantCulture.NumberFormat);}
	public static string FormatLong(long pValue) {return pValue.ToString(System.Globalization.CultureInfo.InvariantCulture.NumberFormat);}
	/// <summary>
	/// The invariant format keeps the decimal point as a dot, so 1.5 gives 1.5 and not 1,5 under a
	/// comma culture.
	/// </summary>
	public static string FormatFloat(float pValue) {return pValue.ToString(System.Globalization.CultureInfo.InvariantCulture.NumberFormat);}
	public static string FormatDouble(double pValue) {return pValue.ToString(System.Globalization.CultureInfo.InvariantCulture.NumberFormat);}
	public static string FormatDecimal(decimal pValue) {return pValue.ToString(System.Globalization.CultureInfo.InvariantCulture.NumberFormat);}
	public static string FormatBool(bool pValue) {return pValue.ToString(CultureInfo.InvariantCulture);}
	/// <summary>
	/// Doubles each single quote and wraps the result in quotes, so it's gives 'it''s'. pValue must
	/// not be null.
	/// </summary>
	public static string FormatString(string pValue) {
		pValue = pValue.Replace("\'", "\'\'");
		return "\'" + pValue + "\'";
	}
	public static string FormatChar(char pValue) {return FormatString(pValue.ToString());}
	/// <summary>
	/// DBNull becomes the empty literal '', so an equality filter on DBNull compares against an
	/// empty string.
	/// </summary>
	public static string FormatNull(DBNull pValue) {return FormatString("");}
	/// <summary>
	/// Dispatches on the runtime type. Null matches no test and, like a short or a byte, ends in
	/// the BaseException.
	/// </summary>
	public static string FormatValue(object pValue) {
		if (pValue is DateTime) return FormatDate((DateTime)pValue);
		if (pValue is int) return FormatInt((int)pValue);
		if (pValue is long) return FormatLong((long)pValue);
		if (pValue is float) return FormatFloat((float)pValue);
		if (pValue is double) return FormatDouble((double)pValue);
		if (pValue is decimal) return FormatDecimal((decimal)pValue);
		if (pValue is bool) return FormatBool((bool)pValue);
		if (pValue is string) return FormatString((string)pValue);
		if (pValue is char) return FormatChar((char)pValue);
		if (pValue is DBNull) return FormatNull((DBNull)pValue);
		throw new BaseException("Value not supported in FormatValue.");
	}

	/// <summary>
	/// The % on both sides matches the text anywhere, so pValue 50% gives Name Like '%50[%]%'.
	/// pColumn is inserted as given.
	/// </summary>
	public static string FormatLike(string pColumn, string pValue) {
		// Wildcards and brackets in pValue itself are bracketed, so they match literally.
		string s = "%" + Regex.Replace(pValue, @"[*%\[\]]", "[$0]") + "%";
		return pColumn + " Like " + FormatString(s);
	}
	/// <summary>
	/// Uses the same escaping as FormatLike but adds only a trailing %, so ab gives Col Like 'ab%'.
	/// </summary>
	public static string FormatStartsWith(string pColumn, string pValue) {
		string s = Regex.Replace(pValue, @"[*%\[\]]", "[$0]") + "%";
		return pColumn + " Like " + FormatString(s);
	}
	public static string FormatEquals(string pColumn, object pValue) {return pColumn + " = " + FormatValue(pValue);}
	public static string FormatNotEquals(string pColumn, object pValue) {return pColumn + " <> " + FormatValue(pValue);}
	/// <summary>
	/// Two DBNulls count as equal; otherwise Equals decides, so a boxed int 1 and a boxed long 1
	/// differ.
	/// </summary>
	public static bool AreValuesEqual(object pA, object pB) {
		if (pA == DBNull.Value && pB == DBNull.Value)
			return true;
		else if (pA == DBNull.Value || pB == DBNull.Value)
			return false;
		else {
			return pA.Equals(pB);
		}
	}
	/// <summary>
	/// Relies on Select sorting by pField so that equal values sit together. A row is kept only
	/// when it differs from the last kept value, so B, A, B gives A, B.
	/// </summary>
	public static DataTable DistinctColumnTable(DataTable pTable, string pField, bool pAddSelectAll, object pSelectAllValue) {
		DataTable mTable = new DataTable();
		mTable.Columns.Add(pField, pTable.Columns[pField].DataType);
		if (pAddSelectAll) {
			mTable.Rows.Add(new object[] {pSelectAllValue});
		}
		// Seeding with the added select-all value drops a data row equal to it, so it is not listed
		// twice.
		object mLastValue = pAddSelectAll ? pSelectAllValue : null;
		foreach(DataRow mRow in pTable.Select(string.Empty, pField)) {
			if (mLastValue == null || !FormatHelper.AreValuesEqual(mLastValue, mRow[pField])) {
				mLastValue = mRow[pField];
				mTable.Rows.Add(new object[] {mLastValue});
			}
		}
	
		return mTable;
	}
	
	/// <summary>
	/// Copies the view's first row, then each later row whose date is at least pDateSeparation
	/// months past a moving mark, and always the last row. The mark starts at the first row's date
	/// and advances by exactly pDateSeparation months per copy, not to the copied row's date. Only
	/// Months is supported; other types throw at the second row, so a one-row view returns without
	/// error. pField must hold a DateTime in every row.
	/// </summary>
	public static DataTable BuildPeriodTable(DataView pView, string[] pFieldsToCopy, string pField, int pDateSeparation, PeriodType pDateSeparationType) {
		DataTable mTable = new DataTable();
		for(int i=0; i<pFieldsToCopy.Length; i++) {
			mTable.Columns.Add(new DataColumn(pFieldsToCopy[i], pView.Table.Columns[pFieldsToCopy[i]].DataType));
		}
		if (pView.Count>0) {
			DateTime mLastDate = (DateTime) pView[0][pField];
			DataRow mRow = mTable.NewRow();
			for(int j=0; j<pFieldsToCopy.Length; j++) {
				mRow[pFieldsToCopy[j]] = pView[0][pFieldsToCopy[j]];
			}
			mTable.Rows.Add(mRow);
			for(int i=1; i<pView.Count; i++) {
				DataRow mViewRow = pView[i].Row;
				DateTime mCurrentDate = (DateTime)mViewRow[pField];
				int mCount;
				if (pDateSeparationType == PeriodType.Months) {
					mCount = DateMath.MonthsBetween(mCurrentDate, mLastDate);
				} else {
					throw new System.ApplicationException("Date separation not supported.");
				}
			
				if (mCount>=pDateSeparation || i+1 == pView.Count) {
					if (pDateSeparationType == PeriodType.Months) {
						mLastDate = mLastDate.AddMonths(pDateSeparation);
					} else {
						throw new System.ApplicationException("Date separation not supported.");
					}
					mRow = mTable.NewRow();
					for(int j=0; j<pFieldsToCopy.Length; j++) {
						mRow[pFieldsToCopy[j]] = mViewRow[pFieldsToCopy[j]];
					}
					mTable.Rows.Add(mRow);
				}
			}
		}
	
		return mTable;
	}


	/// <summary>
	/// Each argument is formatted as a literal and put into {0}, {1} and so on, so "{0} + 1" with 2
	/// gives "2 + 1" and returns 3. When arguments are given, literal braces in pCommand must be
	/// doubled; null pArgs leaves pCommand untouched.
	/// </summary>
	public static object ComputeExpression(string pCommand, object[] pArgs) {
		string[] mArgs = null;
		if (pArgs != null) {
			mArgs = new string[pArgs.Length];
			for(int i=0; i<pArgs.Length; i++) {
				mArgs[i] = FormatValue(pArgs[i]);
			}
		}
		string mCmd; 
		if (mArgs != null) mCmd = string.Format(pCommand, mArgs);
		else mCmd = pCommand;
		return mDummyTable.Compute(mCmd, string.Empty);
	}

	/// <summary>
	/// Replaces each column's &lt;Name&gt; and [Name], ignoring case, with that row's formatted
	/// value and then evaluates the text, so Qty 5 and "&lt;qty&gt; * 2" compute to 10. A value is
	/// formatted only when its column is actually referenced.
	/// </summary>
	public static object ReplaceColumnPlaceholders(DataRow pRow, string pText) {
		string mText = pText;
		for(int i=0; i<pRow.Table.Columns.Count; i++) {
			string mName;
			mName = Regex.Escape("<" + pRow.Table.Columns[i].ColumnName + ">");
			if (Regex.IsMatch(mText, mName, RegexOptions.IgnoreCase)) {
				// $ is doubled, so a $ in a value is kept as it is and not read as a substitution.
				mText = Regex.Replace(mText, mName, FormatValue(pRow[i]).Replace("$", "$$"), RegexOptions.IgnoreCase);
			}
				mName = @"\[" + Regex.Escape(pRow.Table.Columns[i].ColumnName) + @"\]";
				if (Regex.IsMatch(mText, mName, RegexOptions.IgnoreCase)) {
					mText = Regex.Replace(mText, mName, FormatValue(pRow[i]).Replace("$", "$$"), RegexOptions.IgnoreCase);
				}
		}
	
		return ComputeExpression(mText, null);
	}
	#endregion
}
