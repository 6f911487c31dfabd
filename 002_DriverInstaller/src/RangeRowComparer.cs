using System;
using System.Collections.Generic;
using SourceGrid.Cells;
using DevAge.Drawing;
using SourceGrid.Cells.Models;
using SourceGrid;
using System.Windows.Forms;
using System.Collections;

/// <summary>
/// SortComparer.
/// </summary>
public sealed class RangeRowComparer : IComparer<Range>
{
  public RangeRowComparer()
  {
  }

  /// <summary>
  /// Rows are ordered only by the value read through GetStart().Row; equal values compare as 0, so
  /// their order after sorting is not fixed.
  /// </summary>
  public int Compare(Range x, Range y)
  {
    if (x.GetStart().Row == y.GetStart().Row)
    {
      return 0;
    }
    else
    {
      if (x.GetStart().Row > y.GetStart().Row)
      {
        return 1;
      }
      else
      {
        return -1;
      }
    }
  }
}
