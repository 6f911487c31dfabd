using System;

public sealed class DatedEntry : IDatedEntry
{
  #region Fields

  /// <summary>
  /// The date time when the entry starts
  /// </summary>
  private DateTime startDate;

  /// <summary>
  /// The date time when the entry ends
  /// </summary>
  private DateTime endDate;

  /// <summary>
  /// The title of the cell.
  /// </summary>
  private string title;

  /// <summary>
  /// The view used to draw the cell.
  /// </summary>
  private CellView view;

  /// <summary>
  /// The controller owning the entry
  /// </summary>
  private ICellController owner;

  #endregion

  #region Constructors

  /// <summary>
  /// Initializes a new instance of the <see cref="DatedEntry" /> class.
  /// </summary>
  /// <param name="objTitle">The obj title.</param>
  /// <param name="objBegin">The obj begin.</param>
  /// <param name="objEnd">The obj end.</param>
  public DatedEntry(string objTitle, DateTime objBegin, DateTime objEnd)
  {
    // The constructor does not check that the end comes after the start; callers must keep that
    // order for IsActiveOn to mean anything.
    this.title = objTitle;
    this.endDate = objEnd;
    this.startDate = objBegin;
    this.view = new SourceGrid.Cells.Views.Cell();
    // Each entry gets its own cell view with a one-pixel black rectangle border; replacing it
    // through SetView drops this border.
    this.view.SetBorder(DevAge.Drawing.RectangleBorder.RectangleBlack1Width);
  }

  /// <summary>
  /// Initializes a new instance of the <see cref="DatedEntry"/> class.
  /// </summary>
  public DatedEntry()
    : this(string.Empty, DateTime.Now, DateTime.Now)
  {
  }

  #endregion

  #region Properties & Indexers

  /// <summary>
  /// Gets the date time when the entry starts
  /// </summary>
  /// <value>The start date.</value>
  public DateTime GetStartDate() {
    return this.startDate;
  }

  /// <summary>
  /// Sets the date time when the entry starts.
  /// </summary>
  /// <value>
  /// The start date.
  /// </value>
  public void SetStartDate(DateTime value) {
    this.startDate = value;
  }
  
  /// <summary>
  /// Gets the date time when the entry ends
  /// </summary>
  /// <value>The end date.</value>
  public DateTime GetEndDate() {
    return this.endDate;
  }

  /// <summary>
  /// Sets the date time when the entry ends.
  /// </summary>
  /// <value>
  /// The end date.
  /// </value>
  public void SetEndDate(DateTime value) {
    this.endDate = value;
  }
  
  /// <summary>
  /// Gets the title of the cell
  /// </summary>
  /// <value>The title.</value>
  public string GetTitle() {
    return this.title;
  }

  /// <summary>
  /// Sets the title of the cell.
  /// </summary>
  /// <value>
  /// The title.
  /// </value>
  public void SetTitle(string value) {
    this.title = value;
  }
  
  /// <summary>
  /// Gets the view used to draw the cell.
  /// </summary>
  /// <value>The cell view.</value>
  public CellView GetView() {
    return this.view;
  }

  /// <summary>
  /// Sets the view used to draw the cell.
  /// </summary>
  /// <value>
  /// The cell view.
  /// </value>
  public void SetView(CellView value) {
    this.view = value;
  }
  
  #endregion

  #region Instance Methods

  /// <summary>
  /// Determines whether the calendar entry is for the given DateTime
  /// </summary>
  /// <returns></returns>
  public bool IsActiveOn(DateTime objDate )
  {
    // The range is half-open: an entry is active from its start date up to but not including its
    // end date, so an entry whose start equals its end is never active.
    return (this.startDate <= objDate && this.endDate > objDate);
  }

  /// <summary>
  /// Gets the controller owning the entry
  /// </summary>
  /// <value>The owner.</value>
  public ICellController GetOwner() {
    return this.owner;
  }

  /// <summary>
  /// Sets the controller owning the entry
  /// </summary>
  /// <value>The owner.</value>
  public void SetOwner(ICellController value) {
    this.owner = value;
  }

  #endregion
}
