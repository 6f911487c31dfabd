using System;
using System.Collections.Generic;

/// <summary>
/// An entry with a title that lasts from a start date to an end date. DatedEntry implements it.
/// </summary>
public interface IDatedEntry
{
    string GetTitle();

    DateTime GetStartDate();

    DateTime GetEndDate();
}

/// <summary>
/// Date arithmetic used when rows are thinned out by period.
/// </summary>
public static class DateMath
{
    /// <summary>
    /// Number of whole months from the second date to the first; negative when the first date is
    /// the earlier one. From 15 January to 14 March is one month, to 15 March two.
    /// </summary>
    public static int MonthsBetween(DateTime date, DateTime startDate)
    {
        int months = (date.Year - startDate.Year) * 12 + date.Month - startDate.Month;
        // A month that has begun but not ended does not count.
        if (months > 0 && date.AddMonths(-months) < startDate)
            months--;
        else if (months < 0 && date.AddMonths(-months) > startDate)
            months++;
        return months;
    }
}

/// <summary>
/// Base of objects bound to one cell of a grid: it keeps the context of that cell.
/// </summary>
public class GridBase2
{
    private GridCellContext context;

    public GridBase2(GridCellContext context)
    {
        this.context = context;
    }

    /// <summary>
    /// The context of the cell the object was made for.
    /// </summary>
    public GridCellContext GetContext()
    {
        return context;
    }
}

/// <summary>
/// List that can also find its first element of a given type.
/// </summary>
public class TrackedList<T> : List<T>
{
    /// <summary>
    /// Returns the first element that is an instance of the type (or of a type derived from it),
    /// or the default value when there is none.
    /// </summary>
    public T FindByType(Type type)
    {
        foreach (T item in this)
        {
            if (type.IsInstanceOfType(item))
                return item;
        }
        return default(T);
    }
}
