using System;
using System.Collections.Generic;
using System.ComponentModel;

/// <summary>
/// Component describing an action with text, image, color and state; changes are reported to its owner.
/// </summary>
[ToolboxItem(false)]
[DefaultEvent("Execute")]
public sealed class ActionItem : System.ComponentModel.Component
{
    #region <<Private variables>>

    /// <summary>
    /// While this is null, changes are stored without any notification.
    /// </summary>
    internal ActionItemOwner owner; 
    bool enabled = true;
    bool isChecked;
    string text = string.Empty;
    System.Drawing.Image image;
    System.Drawing.Color color = System.Drawing.Color.White;
    internal EventHandler Execute;

    #endregion

    #region <<Construction / Destruction>>

    /// <summary>
    /// Initializes a new instance of the ActionItem class; 
    /// </summary>
    public ActionItem()
    {
        // Disposing removes the item from its owner's list so the owner does not keep a disposed
        // item.
        Disposed += new EventHandler(OnDisposed);
    }

    private void OnDisposed(object sender, EventArgs e)
    {
        if (owner != null)
        {
            owner.GetItems().Remove(this);
        }
    }

    #endregion

    #region <<Exposed members>>
    /// <summary>
    /// Gets whether the instance is enabled.
    /// </summary>
    public bool GetEnabled()
    {
        return enabled;
    }
    
    /// <summary>
    /// Sets whether the instance is enabled.
    /// </summary>
    public void SetEnabled(bool value)
    {
        // Notifies only on a real change, so setting the same value raises nothing.
        if ( (enabled) != value)
        {
            enabled = value;
            if (owner != null)
            {
                owner.OnItemEnabledChanged(this);
            }
        }
    }

    /// <summary>
    /// Gets whether the instance is checked.
    /// </summary>
    public bool GetChecked()
    {
        return isChecked;
    }

    /// <summary>
    /// Sets whether the instance is checked.
    /// </summary>
    public void SetChecked(bool value)
    {
        if ( (isChecked) != value)
        {
            isChecked = value;
            if (owner != null)
            {
                owner.OnItemCheckedChanged(this);
            }
        }
    }

    /// <summary>
    /// Gets the text of the instance.
    /// </summary>
    public string GetText()
    {
        return text;
    }

    /// <summary>
    /// Sets the text of the instance.
    /// </summary>
    public void SetText(string value)
    {
        // Strings compare by value, so setting an equal string does not notify.
        if ( text != value)
        {
            text = value;
            if (owner != null)
            {
                owner.OnItemTextChanged(this);
            }
        }
    }

    /// <summary>
    /// Gets the image of the instance.
    /// </summary>
    public System.Drawing.Image GetImage()
    {
        return image;
    }

    /// <summary>
    /// Sets the image of the instance.
    /// </summary>
    public void SetImage(System.Drawing.Image value)
    {
        // Images compare by reference, so a different image object with the same content still
        // notifies.
        if ( (image != value))
        {
            image = value;
            if (owner != null)
            {
                owner.OnItemImageChanged(this);
            }
        }
    }

    /// <summary>
    /// Gets the background color of the instance.
    /// </summary>
    /// <returns></returns>
    public System.Drawing.Color GetColor()
    {
        return color;
    }

    /// <summary>
    /// Sets the background color of the instance.
    /// </summary>
    public void SetColor(System.Drawing.Color value)
    {
        // Color equality also compares name and state, so Color.White and FromArgb(255, 255, 255)
        // differ here and notify.
        if ( (color != value) )
        {
            color = value;
            if (owner != null)
            {
                owner.OnItemColorChanged(this);
            }
        }
    }

    /// <summary>
    /// Adds an event handler on this instance.
    /// </summary>
    public void AddExecuteHandler(EventHandler value)
    {
        // The owner is told on every call, even when adding or removing changed nothing.
        Execute += value;
        if (owner != null)
        {
            owner.OnItemExecuteHandlerAdded(this);
        }
    }

    /// <summary>
    /// Removes an event handler on this instance.
    /// </summary>
    /// <param name="value"></param>
    public void RemoveExecuteHandler(EventHandler value)
    {
        Execute -= value;
        if (owner != null)
        {
            owner.OnItemExecuteHandlerRemoved(this);
        }
    }

    #endregion
}
