using System;
using System.Text.RegularExpressions;
using System.Collections.Specialized;

// Class to hold Output format specifications @
public sealed class ParsedDictionary : StringDictionary {
	/// <summary>
	/// Splits pFormat with REGOUTFORMAT and skips the first match; the rest become parts for
	/// BuildFormat.
	/// </summary>
	public ParsedDictionary(string pFormat) {
		if (pFormat == null || pFormat == string.Empty) {
			BuildFormat(new string[0]);
			return;
		}
		Regex OutputRegex = new Regex(SystemConst.REGOUTFORMAT, RegexOptions.IgnoreCase | RegexOptions.Compiled);
		MatchCollection MyMatches = OutputRegex.Matches(pFormat);
		// With no match at all there are no parts.
		string[] Parts = new string[Math.Max(MyMatches.Count - 1, 0)];
		for(int i = 1; i < MyMatches.Count; i++) {
			Parts[i - 1] = MyMatches[i].Value.Trim();
		}
		BuildFormat(Parts);
	}

	public ParsedDictionary(string[] pFormat) {BuildFormat(pFormat);}

	private void BuildFormat(string[] pFormat) {
		Clear();
		// match pieces of Output like: :columns; or @txtbox=columnb; or :columnc:
		Regex RegexPart = new Regex(SystemConst.REGOUTFORMATPART, RegexOptions.IgnoreCase | RegexOptions.Compiled);
		char[] Quotes = new char[]{'"', '\''};
		string CurrentKey = null;
		foreach(string Current in pFormat) {
			Match MatchPart = RegexPart.Match(Current);
			if (!MatchPart.Success) {
				// A part that is not a key=value pair replaces the value of the last key seen;
				// before any key it is dropped.
				if (CurrentKey != null) {
					this[CurrentKey] = Current.Trim(Quotes);
				}
			} else {
				CurrentKey = MatchPart.Groups["name"].Value;
				// A repeated key replaces the earlier value, as the indexer above does.
				this[CurrentKey] = MatchPart.Groups["value"].Value.Trim(Quotes);
			}
		}
	}

	public override string ToString() {
		string mString = string.Empty;
		foreach(string mKey in Keys) {
			// StringDictionary stores keys in lower case, so the output may not keep the original
			// casing.
			mString = mString + mKey + SystemConst.SEPARHASHVALUE + this[mKey] + SystemConst.SEPARHASH;
		}
		return mString;
	}
}
