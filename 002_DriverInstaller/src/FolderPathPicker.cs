/*
 * User control that pairs a read-only text box with a browse button, so a folder path is chosen
 * through a folder dialog or set from code rather than typed. The text box holds the only path
 * state: GetPath and SetPath read and write its text. The button handler seeds the dialog with
 * that text and writes the choice back only when the user confirms. Color changes on the control
 * are passed on to both child controls.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;

public sealed class FolderPathPicker : System.Windows.Forms.UserControl
{
    private System.ComponentModel.IContainer components;
    private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
    private System.Windows.Forms.TextBox textBoxPath;
    private System.Windows.Forms.Button buttonBrowsePath;
    private System.Windows.Forms.FolderBrowserDialog folderBrowseDialog;

    public FolderPathPicker()
    {
        InitializeComponent();
    }

    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
    protected override void Dispose(bool disposing)
    {
        if (disposing && (components != null))
        {
            components.Dispose();
        }
        base.Dispose(disposing);
    }

    #region Component Designer generated code

    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
        System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FolderPathPicker));
        this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
        this.textBoxPath = new System.Windows.Forms.TextBox();
        this.buttonBrowsePath = new System.Windows.Forms.Button();
        this.folderBrowseDialog = new System.Windows.Forms.FolderBrowserDialog();
        this.tableLayoutPanel1.SuspendLayout();
        this.SuspendLayout();
        // 
        // tableLayoutPanel1
        // 
        this.tableLayoutPanel1.AutoSize = true;
        this.tableLayoutPanel1.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
        this.tableLayoutPanel1.ColumnCount = 2;
        this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
        this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
        this.tableLayoutPanel1.Controls.Add(this.textBoxPath, 0, 0);
        this.tableLayoutPanel1.Controls.Add(this.buttonBrowsePath, 1, 0);
        this.tableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Top;
        this.tableLayoutPanel1.Location = new System.Drawing.Point(0, 0);
        this.tableLayoutPanel1.Name = "tableLayoutPanel1";
        this.tableLayoutPanel1.RowCount = 1;
        this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 50F));
        this.tableLayoutPanel1.Size = new System.Drawing.Size(304, 28);
        this.tableLayoutPanel1.TabIndex = 0;
        // 
        // textBoxPath
        // 
        this.textBoxPath.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
        this.textBoxPath.Location = new System.Drawing.Point(3, 4);
        this.textBoxPath.Name = "textBoxPath";
        this.textBoxPath.ReadOnly = true;
        this.textBoxPath.Size = new System.Drawing.Size(270, 20);
        this.textBoxPath.TabIndex = 0;
        // 
        // buttonBrowsePath
        // 
        this.buttonBrowsePath.AutoSize = true;
        this.buttonBrowsePath.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
        this.buttonBrowsePath.Image = ((System.Drawing.Image)(resources.GetObject("buttonBrowsePath.Image")));
        this.buttonBrowsePath.Location = new System.Drawing.Point(279, 3);
        this.buttonBrowsePath.Name = "buttonBrowsePath";
        this.buttonBrowsePath.Size = new System.Drawing.Size(22, 22);
        this.buttonBrowsePath.TabIndex = 1;
        this.buttonBrowsePath.UseVisualStyleBackColor = true;
        this.buttonBrowsePath.Click += new System.EventHandler(this.buttonBrowsePath_Click);
        // 
        // FolderPathPicker
        // 
        this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
        this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        this.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
        this.Controls.Add(this.tableLayoutPanel1);
        this.Name = "InstallPathControl";
        this.Size = new System.Drawing.Size(304, 28);
        this.tableLayoutPanel1.ResumeLayout(false);
        this.tableLayoutPanel1.PerformLayout();
        this.ResumeLayout(false);
        this.PerformLayout();

    }
    #endregion


    public string GetPath()
    {
        return textBoxPath.Text;
    }

    public void SetPath(string value)
    {
        textBoxPath.Text = value;
    }

    public BorderStyle GetBorderStyle()
    {
        return textBoxPath.BorderStyle;
    }

    public void SetBorderStyle(BorderStyle value)
    {
        textBoxPath.BorderStyle = value;
    }

    protected override void OnBackColorChanged(System.EventArgs e)
    {
        base.OnBackColorChanged(e);

        // Runs after the base handler so both children follow the control's own background;
        // without it they keep their own colors.
        textBoxPath.BackColor = this.BackColor;
        buttonBrowsePath.BackColor = this.BackColor;
    }

    protected override void OnForeColorChanged(System.EventArgs e)
    {
        base.OnForeColorChanged(e);

        textBoxPath.ForeColor = this.ForeColor;
        buttonBrowsePath.ForeColor = this.ForeColor;
    }

    private void buttonBrowsePath_Click(object sender, System.EventArgs e)
    {
        // Starting the dialog at the current text lets the user browse from the path already
        // shown.
        folderBrowseDialog.SelectedPath = textBoxPath.Text;
        // Cancel or close leaves the shown path unchanged.
        if (folderBrowseDialog.ShowDialog() == DialogResult.OK)
        {
            textBoxPath.Text = folderBrowseDialog.SelectedPath;
        }
    }
}
