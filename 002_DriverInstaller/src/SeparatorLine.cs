using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

/// <summary>
/// A two-tone separator line.
/// </summary>
public sealed class SeparatorLine : System.Windows.Forms.UserControl
{
	/// <summary> 
	/// Required designer variable.
	/// </summary>
    private System.ComponentModel.Container components = null;

    /// <summary>
    /// The line dash style.
    /// </summary>
    private System.Drawing.Drawing2D.DashStyle dashStyle;

    /// <summary>
    /// The border color
    /// </summary>
    private System.Drawing.Color darkColor = System.Drawing.Color.FromKnownColor(System.Drawing.KnownColor.ControlDark);

    /// <summary>
    /// The hilight border color
    /// </summary>
    private System.Drawing.Color lightColor = System.Drawing.Color.FromKnownColor(System.Drawing.KnownColor.ControlLightLight);

	/// <summary>
	/// The line orientation
	/// </summary>
	private Orientation orientation = Orientation.Horizontal;

	public SeparatorLine()
	{
		// This call is required by the Windows.Forms Designer.
		InitializeComponent();

		// FixedWidth and FixedHeight stop automatic scaling from resizing the control;
		// OnSizeChanged keeps the thickness.
		SetStyle(ControlStyles.UserPaint 
			| ControlStyles.ResizeRedraw 
			| System.Windows.Forms.ControlStyles.FixedWidth
			| System.Windows.Forms.ControlStyles.FixedHeight
			| ControlStyles.AllPaintingInWmPaint, true); 
		SetStyle(ControlStyles.Selectable, false);
		// A separator never takes focus.
		TabStop = false;
	}

	/// <summary> 
	/// Clean up any resources being used.
	/// </summary>
	protected override void Dispose( bool disposing )
	{
		if( disposing )
		{
            if (components != null)
            {
                components.Dispose();
            }
		}
		base.Dispose( disposing );
	}

	#region Component Designer generated code
	
	/// <summary> 
	/// Required method for Designer support - do not modify 
	/// the contents of this method with the code editor.
	/// </summary>
	private void InitializeComponent()
	{
		this.Name = StringTable.GetString(289376306);
		this.Size = new System.Drawing.Size(140, 140);
	}
	#endregion

    protected override void OnPaint(PaintEventArgs e)
    {
        base.OnPaint(e);

		int x1,y1,x2,y2,x3,y3,x4,y4;

		// Two parallel one-pixel lines, dark then light, give the etched look; the light one is
		// offset by one pixel.
		if (GetOrientation() == Orientation.Horizontal)
		{
			x1 = 0;
			y1 = 0;
			x2 = this.ClientRectangle.Width;
			y2 = 0;

			x3 = 0;
			y3 = 1;
			x4 = this.ClientRectangle.Width;
			y4 = 1;
		}
		else
		{
			x1 = 0;
			y1 = 0;
			x2 = 0;
			y2 = this.ClientRectangle.Height;

			x3 = 1;
			y3 = 0;
			x4 = 1;
			y4 = this.ClientRectangle.Height;
		}

		Pen darkPen = new Pen(this.darkColor, 1.0f);
		try
		{
			darkPen.DashStyle = dashStyle;

			e.Graphics.DrawLine(darkPen, x1, y1, x2, y2);
		}
		finally
		{
			darkPen.Dispose();
		}

		Pen lightPen = new Pen(this.lightColor, 1.0f);
		try
		{
			lightPen.DashStyle = dashStyle;

			e.Graphics.DrawLine(lightPen, x3, y3, x4, y4);
		}
		finally
		{
			lightPen.Dispose();
		}
    }

    #region Border Properties

    /// <summary>
    /// DashStyle of the line
    /// </summary>
    public System.Drawing.Drawing2D.DashStyle GetDashStyle()
    {
        return dashStyle;
    }

    /// <summary>
    /// DashStyle of the line
    /// </summary>
    public void SetDashStyle(System.Drawing.Drawing2D.DashStyle value)
    {
        dashStyle = value;
        this.Invalidate();
    }

    /// <summary>
    /// The border color
    /// </summary>
    public System.Drawing.Color GetDarkColor()
    {
        return darkColor;
    }

    /// <summary>
    /// The border color
    /// </summary>
    public void SetDarkColor(System.Drawing.Color value) 
	{
        darkColor = value;
		this.Invalidate();
	}

    /// <summary>
    /// The hilight border color
    /// </summary>
    public System.Drawing.Color GetLightColor()
    {
        return lightColor;
    }

    /// <summary>
    /// The hilight border color
    /// </summary>
    public void SetLightColor(System.Drawing.Color value)
    {
        lightColor = value;
        this.Invalidate();
    }

	/// <summary>
	/// The line orientation
	/// </summary>
	public Orientation GetOrientation()
	{
		return orientation;
	}

	/// <summary>
	/// The line orientation
	/// </summary>
	public void SetOrientation(Orientation value)
	{
		this.orientation = value;

		//Invert height and width because we are changing the orientation
		this.Size = new System.Drawing.Size( this.Height, this.Width );

		this.Invalidate();
	}
	#endregion

	#region Layout Function

	protected override void OnSizeChanged ( EventArgs e )
	{			
		base.OnSizeChanged( e );
		
		// The thickness is pinned at 2 pixels, one per drawn line, whatever size is requested.
		if (this.GetOrientation() == Orientation.Horizontal)
			this.Height = 2;
		else if (this.GetOrientation() == Orientation.Vertical)
			this.Width = 2;
	}

	#endregion
}
