/// <summary>
/// Looks up the program's texts by their numeric id. The texts themselves are not part of
/// this source tree: every id is answered with an opaque key made from the id alone
/// (32 hex digits, which also parses as a GUID where a caller expects one).
/// </summary>
internal static class StringTable
{
    /// <summary>
    /// Returns the key that stands for the text with the given id.
    /// </summary>
    public static string GetString(int id)
    {
        return id.ToString("x32");
    }
}
