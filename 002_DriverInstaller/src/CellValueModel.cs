using System;

/// <summary>
/// A model for performing some action on a cell's value.
/// </summary>
public sealed class CellValueModel : CellModelBase, SourceGrid.Cells.Models.IValueModel
{
  #region Fields

  /// <summary>
  /// The current value of the cell
  /// </summary>
  private object value;

  #endregion

  #region Constructors

  /// <summary>
  /// Initializes a new instance of the <see cref="CellValueModel" /> class.
  /// </summary>
  public CellValueModel()
  {
  }

  /// <summary>
  /// Initializes a new instance of the <see cref="CellValueModel" /> class.
  /// </summary>
  /// <param name="objValue">The obj value.</param>
  public CellValueModel(object objValue)
  {
    this.value = objValue;
  }

  #endregion

  #region Instance Methods

  /// <summary>
  /// Return the value of the current position.
  /// </summary>
  /// <param name="objContext">The context of the cell.</param>
  /// <returns></returns>
  public object GetValue(GridCellContext objContext)
  {
    return this.value;
  }

  /// <summary>
  /// Set a new value of the current position.
  /// </summary>
  /// <param name="objContext">The context of the cell.</param>
  /// <param name="objValue">The new object value.</param>
  public void SetValue(GridCellContext objContext, object objValue)
  {
    // Equal values, including null against an empty string, return without raising either
    // notification.
    if (this.IsSameValue(objValue))
      return;

    // The change event goes to the handler before the value is stored, and the stored value is
    // read back from the event, so the handler can replace it.
    ItemState objEvent = new ItemState(this.value, objValue);

    if (objContext.grid != null)
      objContext.grid.GetController().OnValueChanging(objContext, objEvent);
    
    // The second notification is sent only after the new value is in place.
    this.value = objEvent.GetNewValue();

    if (objContext.grid != null)
      objContext.grid.GetController().OnValueChanged(objContext, EventArgs.Empty);
  }

  /// <summary>
  /// Compare two values.
  /// </summary>
  /// <param name="objValue">The value to compare.</param>
  /// <returns></returns>
  public bool IsSameValue( object objValue )
  {
    // Null and empty string count as the same value, so clearing a cell that holds "" is no
    // change; otherwise Equals on the new value decides.
    if ( objValue == this.value )
      return true;

    object objCurrent = this.value;
    if (objCurrent == null)
      objCurrent = string.Empty;

    if (objValue == null)
      objValue = string.Empty;

    return objValue.Equals(objCurrent);
  }

  #endregion
}
