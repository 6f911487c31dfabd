/// <summary>
/// Unit of the period between two kept rows of FormatHelper.BuildPeriodTable, which handles
/// Months only.
/// </summary>
public enum PeriodType
{
    Days,
    Months,
    Years
}
