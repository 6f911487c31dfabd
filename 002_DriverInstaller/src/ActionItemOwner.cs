using System;
using System.Collections.Generic;
using System.Windows.Forms;

/// <summary>
/// Shows ActionItems as entries of a tool strip and keeps each entry in step with its item: the
/// items report every change of text, image, colour, state and handlers here.
/// </summary>
public class ActionItemOwner
{
    private List<ActionItem> items = new List<ActionItem>();
    private Dictionary<ActionItem, ToolStripMenuItem> entries = new Dictionary<ActionItem, ToolStripMenuItem>();
    private ToolStrip strip;

    public ActionItemOwner(ToolStrip strip)
    {
        this.strip = strip;
    }

    public List<ActionItem> GetItems()
    {
        return items;
    }

    /// <summary>
    /// Takes the item over: it reports its changes here from now on and gets an entry in the strip.
    /// </summary>
    public void Add(ActionItem item)
    {
        item.owner = this;
        items.Add(item);

        ToolStripMenuItem entry = new ToolStripMenuItem();
        entry.Click += delegate(object sender, EventArgs e)
        {
            if (item.Execute != null)
                item.Execute(item, e);
        };
        entries.Add(item, entry);
        // A disposed item removes itself from the list; its entry goes with it.
        item.Disposed += delegate(object sender, EventArgs e)
        {
            strip.Items.Remove(entry);
            entries.Remove(item);
        };
        strip.Items.Add(entry);

        OnItemTextChanged(item);
        OnItemImageChanged(item);
        OnItemColorChanged(item);
        OnItemCheckedChanged(item);
        OnItemEnabledChanged(item);
    }

    private ToolStripMenuItem GetEntry(ActionItem item)
    {
        ToolStripMenuItem entry;
        entries.TryGetValue(item, out entry);
        return entry;
    }

    /// <summary>
    /// An entry can be clicked when its item is enabled and has something to execute.
    /// </summary>
    public void OnItemEnabledChanged(ActionItem item)
    {
        ToolStripMenuItem entry = GetEntry(item);
        if (entry != null)
            entry.Enabled = item.GetEnabled() && item.Execute != null;
    }

    public void OnItemCheckedChanged(ActionItem item)
    {
        ToolStripMenuItem entry = GetEntry(item);
        if (entry != null)
            entry.Checked = item.GetChecked();
    }

    public void OnItemTextChanged(ActionItem item)
    {
        ToolStripMenuItem entry = GetEntry(item);
        if (entry != null)
            entry.Text = item.GetText();
    }

    public void OnItemImageChanged(ActionItem item)
    {
        ToolStripMenuItem entry = GetEntry(item);
        if (entry != null)
            entry.Image = item.GetImage();
    }

    public void OnItemColorChanged(ActionItem item)
    {
        ToolStripMenuItem entry = GetEntry(item);
        if (entry != null)
            entry.BackColor = item.GetColor();
    }

    public void OnItemExecuteHandlerAdded(ActionItem item)
    {
        OnItemEnabledChanged(item);
    }

    public void OnItemExecuteHandlerRemoved(ActionItem item)
    {
        OnItemEnabledChanged(item);
    }
}
