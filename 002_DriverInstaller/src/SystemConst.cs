/// <summary>
/// Patterns and separators of the output format texts that ParsedDictionary reads and writes.
/// A format is a name followed by parts, each after an '@', ':' or ';' (for example
/// "grid@txtbox=columnb;:columnc:"); a part is either name=value or a plain value. Quoted text
/// may hold the separators.
/// </summary>
public static class SystemConst
{
    /// <summary>
    /// One piece of a format: a run of text up to the next '@', ':' or ';' outside quotes,
    /// starting at a character that is not a blank. The first piece is the format's name.
    /// </summary>
    public const string REGOUTFORMAT = @"(?:'[^']*'|""[^""]*""|[^@:;'""\s])(?:'[^']*'|""[^""]*""|[^@:;'""])*";

    /// <summary>
    /// A name=value part, with the groups "name" and "value".
    /// </summary>
    public const string REGOUTFORMATPART = @"^\s*(?<name>[^=\s'""]+)\s*=\s*(?<value>.*?)\s*$";

    /// <summary>
    /// Written between a name and its value.
    /// </summary>
    public const string SEPARHASHVALUE = "=";

    /// <summary>
    /// Written after each name=value pair.
    /// </summary>
    public const string SEPARHASH = ";";
}
