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
  /// Rows are ordered only by the value read through hiz().hir(); equal values compare as 0, so
  /// their order after sorting is not fixed.
  /// </summary>
  public int Compare(Range x, Range y)
  {
    if (x.hiz().hir() == y.hiz().hir())
    {
      return 0;
    }
    else
    {
      if (x.hiz().hir() > y.hiz().hir())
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
