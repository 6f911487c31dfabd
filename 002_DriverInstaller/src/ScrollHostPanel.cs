using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using System.ComponentModel;

/// <summary>
/// Base object for any panel containing forms which will be scrolled if they are too big
/// for the panel.
/// </summary>
[ToolboxItem(false)]
public abstract class ScrollHostPanel : Panel
{
    /// <summary>
    /// Page extents set by SetExtents; both are kept at zero or above, since SetExtents throws on a
    /// negative value before storing it.
    /// </summary>
    private int _pageWidth;
    private int _pageHeight;

    /// <summary>
    /// Nesting depth of BeginScrollLayout calls; the End methods never take it below zero, so an
    /// unmatched End call is harmless to the count.
    /// </summary>
    private int _updateSuspendCount = 0;
    private int _oldVerticalScrollValue = 0, _oldHorizontalScrollValue = 0;

    /// <summary>
    /// Subscribers are held in plain delegate fields and changed through the Add and Remove
    /// methods, which swap them atomically.
    /// </summary>
    private ScrollChangedHandler _scrolling;
    private ScrollChangedHandler _scrolled;

    protected abstract void RefreshContent();
    protected abstract int ComputeVerticalExtent(int availableHeight);
    protected abstract int GetVerticalExtentPadding();
    protected abstract int ComputeHorizontalExtent(int availableWidth);

    private HScrollBar scrollHorizontalBar = new HScrollBar();
    private VScrollBar scrollVerticalBar = new VScrollBar();
    private Panel panBottomRight = new Panel();
    private Panel panBottomBar = new Panel();

    #region Constructor and associated functions

    /// <summary>
    /// The constructor runs inside a Begin/End pair so adding the scroll bars does not trigger
    /// layout passes on a half-built panel.
    /// </summary>
    public ScrollHostPanel() : base()
    {
        BeginScrollLayout();

        this.Name = "ScrollPanelBase";

        // Turn off scrolling behaviour from a base class - we want to implement our own
        base.AutoScroll = false;

        // Windows Forms draws controls only in the WM_PAINT messages. By setting these
        // styles, we use the new system for handling these (better performance).
        this.SetStyle(ControlStyles.UserPaint, true);
        this.SetStyle(ControlStyles.AllPaintingInWmPaint, true);

        // Runs before the End call, and the End call passes false, so no layout is performed while
        // the constructor finishes.
        InitializeScrollBars();

        EndScrollLayoutWithPerform(false);
    }

    /// <summary>
    /// Default implementation, creates two scroll bars and two panels.
    /// </summary>
    protected virtual void InitializeScrollBars()
    {
        // The bottom bar holds the horizontal bar plus a corner panel that fills the gap under the
        // vertical bar.
        panBottomBar.SuspendLayout();

        // add controls to this form/object
        panBottomBar.Controls.Add(scrollHorizontalBar);
        // Fill docking on the horizontal bar takes what the right-docked corner panel leaves, so
        // the bar stops short of the vertical bar.
        panBottomBar.Controls.Add(panBottomRight);

        // arrange in panels
        panBottomBar.Dock = DockStyle.Bottom;
        panBottomRight.Dock = DockStyle.Right;
        scrollHorizontalBar.Dock = DockStyle.Fill;

        scrollVerticalBar.Dock = DockStyle.Right;

        // just use the base object
        this.Controls.Add(scrollVerticalBar);
        this.Controls.Add(panBottomBar);

        // set event handlers
        scrollHorizontalBar.ValueChanged += new EventHandler(hbar_ValueChanged);

        // The vertical handler records the previous value in _oldVerticalScrollValue, and the
        // horizontal handler records into _oldHorizontalScrollValue; keep them paired if either
        // handler changes.
        scrollVerticalBar.ValueChanged +=
            new EventHandler(delegate(object sender, EventArgs e)
            {
                OnScrolling(new ScrollOffset(-scrollVerticalBar.Value,
                    -_oldVerticalScrollValue));

                // RefreshContent runs after the Scrolling event, so handlers see the new offset
                // before the content is redrawn.
                RefreshContent();

                _oldVerticalScrollValue = scrollVerticalBar.Value;
            }
            );

        scrollVerticalBar.TabStop = false;
        scrollHorizontalBar.TabStop = false;
        panBottomRight.TabStop = false;
        panBottomBar.TabStop = false;
        panBottomBar.TabIndex = 1;
        panBottomRight.TabIndex = 2;
        scrollVerticalBar.TabIndex = 3;
        scrollHorizontalBar.TabIndex = 4;
        panBottomRight.BackColor = System.Drawing.Color.FromKnownColor(KnownColor.Control);

        // Both bars start hidden with zero size; UpdateScrollBars shows them once the content
        // extents are known.
        SetScrollBarsVisible(false, false);

        panBottomBar.ResumeLayout(false);
    }

    /// <summary>
    /// Auto scrolling is not supported, the panel handles scrolling itself.
    /// Always returns false.
    /// </summary>
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [DefaultValue(false)]
    [Browsable(false)]
    public override bool AutoScroll
    {
        get
        {
            // always return false
            return false;
        }

        // Only false is accepted, because a base-class auto scroll would fight the panel's own
        // bars.
        set
        {
            if (value)
            {
                throw new AutoScrollNotSupportedException("Auto scroll is not supported by ScrollPanelBase");
            }
            else
            {
                base.AutoScroll = false;
            }
        }
    }

    #endregion

    #region Protected member access

    public VScrollBar GetVerticalScrollBar()
    { return scrollVerticalBar; }
    
    public HScrollBar GetHorizontalScrollBar()
    {
        return scrollHorizontalBar;
    }

    public Panel GetCornerPanel()
    {
        return panBottomRight;
    }

    #endregion

    #region public protected function for natural scroll bar arrangements

    /// <summary>
    /// Visibility is stored as size: a hidden bar has zero height or width rather than Visible set
    /// to false. Only state changes are applied, so repeated calls cost nothing.
    /// </summary>
    protected virtual void SetScrollBarsVisible(bool includeHorz, bool includeVert)
    {
        if (includeHorz != IsHorizontalScrollBarVisible())
        {
            if (includeHorz)
            {
                // The bottom bar is sized to match the horizontal bar, so hiding it gives back the
                // whole strip to the viewport.
                panBottomBar.Height = SystemInformation.HorizontalScrollBarHeight;
                SetHorizontalScrollBarVisible(true);
            }
            else
            {
                panBottomBar.Height = 0;

                SetHorizontalScrollBarVisible(false);
                
            }
        }

        if (includeVert != IsVerticalScrollBarVisible())
        {
            if (includeVert)
            {
                // The corner panel takes the vertical bar's width so the horizontal bar ends where
                // the vertical bar begins.
                SetVerticalScrollBarVisible(true);
                // width of bottom right panel depends on whether vert scroll
                // bar is available or not
                panBottomRight.Width = scrollVerticalBar.Width;
            }
            else
            {
                SetVerticalScrollBarVisible(false);
                // width of bottom right panel depends on whether vert scroll
                // bar is available or not
                panBottomRight.Width = 0;
            }
        }
    }

    protected void SetHorizontalScrollBarVisible(bool visible)
    {
        if (visible)
        {
            scrollHorizontalBar.Height = SystemInformation.HorizontalScrollBarHeight;
        }
        else
        {
            scrollHorizontalBar.Height = 0;
        }
    }

    /// <summary>
    /// Visibility is read from the height, so any code that sets the height directly also changes
    /// this result.
    /// </summary>
    public bool IsHorizontalScrollBarVisible()
    {
        return (scrollHorizontalBar.Height != 0);
    }

    protected void SetVerticalScrollBarVisible(bool visible)
    {
        if (visible)
        {
            scrollVerticalBar.Width = SystemInformation.VerticalScrollBarWidth;
        }
        else
        {
            scrollVerticalBar.Width = 0;
        }
    }

    public bool IsVerticalScrollBarVisible()
    {
        return (scrollVerticalBar.Width != 0);
    }

    #endregion

    #region protected virtual functions to override

    protected int GetHorizontalExtent()
    {
        return _pageWidth;
    }

    protected int GetVerticalExtent()
    {
        return _pageHeight;
    }

    /// <summary>
    /// Height is stored before width is checked, so a negative width throws with the new height
    /// already kept but the bars not updated.
    /// </summary>
    protected void SetExtents(int height, int width)
    {
        if (height < 0)
        {
            throw new ArgumentOutOfRangeException();
        }

        _pageHeight = height;

        if (width < 0)
        {
            throw new ArgumentOutOfRangeException();
        }

        _pageWidth = width;

        UpdateScrollBars();
    }

    /// <summary>
    /// The current scroll position of the panel in the form.
    /// </summary>
    public virtual Point GetScrollPosition()
    {
        // X comes from the horizontal bar and Y from the vertical bar; a hidden
        // bar reports 0.
        int x = 0;
        if(IsHorizontalScrollBarVisible())
        {
            x = scrollHorizontalBar.Value;
        }

        int y = 0;
        if(IsVerticalScrollBarVisible())
        {
            y = scrollVerticalBar.Value;
        }

        return new Point(x, y);
    }

    /// <summary>
    /// Scroll the panel in the form.
    /// </summary>
    /// <param name="pos">Position to scroll to</param>
    public virtual void SetScrollPosition(Point pos)
    {
        // Values under zero are clamped to zero; values above the horizontal Maximum are not
        // clamped and are passed to the bar as given.
        if (IsHorizontalScrollBarVisible())
        {
            if (pos.X > 0)
            {
                scrollHorizontalBar.Value = pos.X;
            }
            else
            {
                scrollHorizontalBar.Value = 0;
            }
        }

        if (IsVerticalScrollBarVisible())
        {
            // do nothing if the scrollbar hasn't been set!
            if (scrollVerticalBar.Maximum < pos.Y)
            {
                // A target past the vertical Maximum is ignored and leaves the position unchanged,
                // rather than being clamped.
                return;
            }
            else if(pos.Y > 0)
            {
                // ok, this is set
                scrollVerticalBar.Value = pos.Y;
            }
            else
            {
                // the pos must be less than zero
                scrollVerticalBar.Value = 0;
            }
        }
    }

    /// <summary>
    /// Gets the area of the panel that is not covered by the scroll bars.
    /// </summary>
    /// <returns></returns>
    public Rectangle GetViewportRectangle()
    {
        int bottomBarHeight = 0;
        if(IsHorizontalScrollBarVisible())
        {
            bottomBarHeight = scrollHorizontalBar.Height;
        }

        int rightBarWidth = 0;
        if(IsVerticalScrollBarVisible())
        {
            rightBarWidth = scrollVerticalBar.Width;
        }

        // The viewport is the display rectangle minus any visible bar; for example, 300x200 with a
        // 17 pixel vertical bar gives 283x200.
        Rectangle layoutRect = base.DisplayRectangle;
        return new Rectangle(layoutRect.X, layoutRect.Y, layoutRect.Width - rightBarWidth,
            layoutRect.Height - bottomBarHeight);
    }

    private void SyncHorizontalBar(int availableWidth)
    {
        if (!IsHorizontalScrollBarVisible())
        {
            return;
        }

        // align the scrollbar with the content
        scrollHorizontalBar.Minimum = 0;
        // Maximum is the available size plus the extent minus one, because a scroll bar can only
        // reach Maximum - LargeChange + 1. For example, available 500 and extent 200 give Maximum
        // 699, LargeChange 200 and a top value of 500.
        scrollHorizontalBar.Maximum = availableWidth + GetHorizontalExtent() - 1;

        // LargeChange is kept at one or more, so an empty extent still leaves a valid bar.
        if (GetHorizontalExtent() > 1)
        {
            scrollHorizontalBar.LargeChange = GetHorizontalExtent();
        }
        else
        {
            scrollHorizontalBar.LargeChange = 1;
        }

        if (scrollHorizontalBar.Value > GetHorizontalMaxScrollValue())
        {
            // don't do this until after changing the large change, since the
            // allowed maximum value depends on it.
            scrollHorizontalBar.Value = GetHorizontalMaxScrollValue();
        }
    }

    private void SyncVerticalBar(int availableHeight)
    {
        // similar to above, align the vert scroll bar
        if (!IsVerticalScrollBarVisible())
        {
            return;
        }

        // align the scrollbar with the content
        scrollVerticalBar.Minimum = 0;
        scrollVerticalBar.Maximum = availableHeight + GetVerticalExtent() - 1;

        if (GetVerticalExtent() > 1)
        {
            scrollVerticalBar.LargeChange = GetVerticalExtent();
        }
        else
        {
            scrollVerticalBar.LargeChange = 1;
        }

        // Clamping comes after LargeChange is set, because the largest allowed value depends on
        // it.
        if (scrollVerticalBar.Value > GetVerticalMaxScrollValue())
        {
            scrollVerticalBar.Value = GetVerticalMaxScrollValue();
        }
    }

    public void UpdateScrollBars()
    {
        BeginScrollLayout();

        // Work out whether we need scroll bars from the extents of the content
        // for the whole display area.
        int availableHeight = ComputeVerticalExtent(base.DisplayRectangle.Height);
        int availableWidth = ComputeHorizontalExtent(base.DisplayRectangle.Width);

        SetScrollBarsVisible(availableWidth > 0, availableHeight > 0);

        // careful.... this can change if a scroll bar is added above
        if (availableHeight > 0)
        {
            // Showing a bar shrinks the viewport, so the extents are worked out again against the
            // smaller area.
            availableHeight = ComputeVerticalExtent(GetViewportRectangle().Height);
        }

        if (availableWidth > 0)
        {
            availableWidth = ComputeHorizontalExtent(GetViewportRectangle().Width);
        }

        // Padding is taken off only the vertical figure, and is taken off even when no vertical
        // bar is shown.
        availableHeight -= GetVerticalExtentPadding();

        SyncVerticalBar(availableHeight);
        SyncHorizontalBar(availableWidth);

        RefreshContent();

        // Passes true so layout requests queued while suspended are carried out now.
        EndScrollLayoutWithPerform(true);
    }

    #endregion

    #region protected virtual functions for overring

    /// <summary>
    /// Largest value at which a full page still fits: Maximum - LargeChange + 1. For example, 699 -
    /// 199 gives 500. Returns 0 when the bar is hidden.
    /// </summary>
    protected int GetVerticalMaxScrollValue()
    {
        if (IsVerticalScrollBarVisible())
        {
            // return the maximum position at which the large change can be added
            // to the value without exceeding the maximum
            return scrollVerticalBar.Maximum - (scrollVerticalBar.LargeChange - 1);
        }
        else
        {
            return 0;
        }
    }

    protected int GetLeftInset()
    {
        return 0;
    }

    protected int GetTopInset()
    {
        return 0;
    }

    protected int GetHorizontalMaxScrollValue()
    {
        if (IsHorizontalScrollBarVisible())
        {
            // return the maximum position at which the large change can be added
            // to the value without exceeding the maximum
            return scrollHorizontalBar.Maximum - (scrollHorizontalBar.LargeChange - 1);
        }
        else
        {
            return 0;
        }
    }

    #endregion

    #region public layout events

    /// <summary>
    /// Method for layout event, recalculates the scroll bars when the
    /// panel itself is affected.
    /// </summary>
    protected override void OnLayout(LayoutEventArgs levent)
    {
        // Only layout aimed at the panel itself recalculates the bars; layouts of child controls
        // go straight to the base class.
        if (levent.AffectedControl != this)
        {
            // pass layout straight through
            base.OnLayout(levent);
        }
        else
        {
            UpdateScrollBars();

            base.OnLayout(levent);
        }
    }

    /// <summary>
    /// Suspend the layout logic for the control, the calling method
    /// must call ResumeLayout to call the layout logic again.
    /// </summary>
    public void BeginScrollLayout()
    {
        // Each call must be matched by one End call, because the count is also used by
        // IsScrollLayoutSuspended.
        this.SuspendLayout();

        // keep track that we have an extra count... needs to be accurate for
        // the class to know when to redisplay the page
        _updateSuspendCount++;
    }

    /// <summary>
    /// Resume layout.
    /// </summary>
    public void EndScrollLayout()
    {
        // go straight through to the encapsulated resume layout
        this.ResumeLayout();

        // only decrement if we've increment
        if (_updateSuspendCount > 0)
        {
            // keep track - although not exported
            _updateSuspendCount--;
        }
    }

    /// <summary>
    /// Resume layout, optionally performing the pending layout requests.
    /// </summary>
    /// <param name="performLayout"></param>
    public void EndScrollLayoutWithPerform(bool performLayout)
    {
        this.ResumeLayout(performLayout);

        // only decrement if we've increment
        if (_updateSuspendCount > 0)
        {
            // keep track - although not exported
            _updateSuspendCount--;
        }
    }

    /// <summary>
    /// Encapsulate the base class version.
    /// </summary>
    public void PerformScrollLayout()
    {
        PerformScrollLayoutFor(this, null);
    }

    /// <summary>
    /// Encapsulate the base class version.
    /// </summary>
    public void PerformScrollLayoutFor(Control affectedControl, string affectedProperty)
    {
        this.PerformLayout(affectedControl, affectedProperty);
    }

    public bool IsScrollLayoutSuspended()
    {
        return _updateSuspendCount > 0;
    }

    #endregion

    #region Event handlers

    private void hbar_ValueChanged(object sender, EventArgs e)
    {
        OnScrolled(new ScrollOffset(-scrollHorizontalBar.Value,
            -_oldHorizontalScrollValue));

        RefreshContent();

        _oldHorizontalScrollValue = scrollHorizontalBar.Value;
    }

    #endregion

    #region Raise events

    /// <summary>
    /// Lock-free add: the new delegate is published only if the field still holds the value it was
    /// built from; otherwise the loop rebuilds and tries again.
    /// </summary>
    public void AddScrolling(ScrollChangedHandler posChangeHandler)
    {
        ScrollChangedHandler current = _scrolling;
        ScrollChangedHandler previous;
        do
        {
            previous = current;
            ScrollChangedHandler combined = (ScrollChangedHandler)Delegate.Combine(previous, posChangeHandler);
            current = System.Threading.Interlocked.CompareExchange<ScrollChangedHandler>(ref _scrolling, combined, previous);
        }
        while (current != previous);
    }

    /// <summary>
    /// Lock-free remove using the same compare-and-retry loop as the add method.
    /// </summary>
    public void RemoveScrolling(ScrollChangedHandler posChangeHandler)
    {
        ScrollChangedHandler current = _scrolling;
        ScrollChangedHandler previous;
        do
        {
            previous = current;
            ScrollChangedHandler remaining = (ScrollChangedHandler)Delegate.Remove(previous, posChangeHandler);
            current = System.Threading.Interlocked.CompareExchange<ScrollChangedHandler>(ref _scrolling, remaining, previous);
        }
        while (current != previous);
    }

    /// <summary>
    /// The field is read twice, so a Remove on another thread between the null check and the call
    /// can leave it null at the call.
    /// </summary>
    protected virtual void OnScrolling(ScrollOffset e)
    {
        if (_scrolling != null)
        {
            _scrolling(this, e);
        }
    }

    public void AddScrolled(ScrollChangedHandler posChangeHandler)
    {
        ScrollChangedHandler current = _scrolled;
        ScrollChangedHandler previous;
        do
        {
            previous = current;
            ScrollChangedHandler combined = (ScrollChangedHandler)Delegate.Combine(previous, posChangeHandler);
            current = System.Threading.Interlocked.CompareExchange<ScrollChangedHandler>(ref _scrolled, combined, previous);
        }
        while (current != previous);
    }

    public void RemoveScrolled(ScrollChangedHandler posChangeHandler)
    {
        ScrollChangedHandler current = _scrolled;
        ScrollChangedHandler previous;
        do
        {
            previous = current;
            ScrollChangedHandler remaining = (ScrollChangedHandler)Delegate.Remove(previous, posChangeHandler);
            current = System.Threading.Interlocked.CompareExchange<ScrollChangedHandler>(ref _scrolled, remaining, previous);
        }
        while (current != previous);
    }

    protected virtual void OnScrolled(ScrollOffset e)
    {
        if (_scrolled != null)
        {
            _scrolled(this, e);
        }
    }

    #endregion

    #region External scroll functions

    /// <summary>
    /// Scroll down one page
    /// </summary>
    public virtual void ScrollVerticalPageDown()
    {
        if (IsVerticalScrollBarVisible())
        {
            // Page down stops at GetVerticalMaxScrollValue, the last position a full page fits.
            scrollVerticalBar.Value = Math.Min(scrollVerticalBar.Value +
                scrollVerticalBar.LargeChange,
                GetVerticalMaxScrollValue());
        }
    }

    /// <summary>
    /// Scroll to specific coordinate in Y
    /// </summary>
    public virtual void ScrollVerticalTo(int page)
    {
        if (IsVerticalScrollBarVisible())
        {
            if (scrollVerticalBar.Value != page)
            {
                // Only the top is clamped here, to GetVerticalMaxScrollValue; a negative page is
                // passed to the bar as given.
                scrollVerticalBar.Value = Math.Min(page, GetVerticalMaxScrollValue());
            }
        }
    }

    /// <summary>
    /// Is the scroll bar at the bottom of a page
    /// </summary>
    public virtual bool IsVerticalScrolledToEnd()
    {
        // Compares with GetVerticalMaxScrollValue, the largest value the bar and the page, line and
        // wheel methods reach; a hidden bar (all content shown) counts as at the end.
        return (scrollVerticalBar.Value >= GetVerticalMaxScrollValue());
    }

    /// <summary>
    /// Scroll up a page
    /// </summary>
    public virtual void ScrollVerticalPageUp()
    {
        if (IsVerticalScrollBarVisible())
        {
            scrollVerticalBar.Value = Math.Max(scrollVerticalBar.Value -
                scrollVerticalBar.LargeChange, scrollVerticalBar.Minimum);
        }
    }

    /// <summary>
    /// Scroll down a page (width)
    /// </summary>
    public virtual void ScrollHorizontalPageRight()
    {
        if (IsHorizontalScrollBarVisible())
        {
            // The limit is GetHorizontalMaxScrollValue, the last position a full page fits.
            scrollHorizontalBar.Value = Math.Min(scrollHorizontalBar.Value +
                scrollHorizontalBar.LargeChange,
                GetHorizontalMaxScrollValue());
        }
    }

    /// <summary>
    /// Scroll up a page (width)
    /// </summary>
    public virtual void ScrollHorizontalPageLeft()
    {
        if (IsHorizontalScrollBarVisible())
        {
            scrollHorizontalBar.Value = Math.Max(scrollHorizontalBar.Value -
                scrollHorizontalBar.LargeChange, scrollHorizontalBar.Minimum);
        }
    }

    /// <summary>
    /// Mouse wheel, scrolls the vertical bar by the system's wheel scroll lines.
    /// </summary>
    public virtual void ProcessMouseWheel(int delta)
    {
        // Deltas under one notch (120) are ignored, so high-resolution wheels with smaller steps
        // do not scroll.
        if ((delta < 120) && (delta > -120))
        {
            // do nothing... need proper value of delta
            return;
        }

        if (IsVerticalScrollBarVisible())
        {
            Point origPos = GetScrollPosition();

            // One notch moves by the system's wheel lines times SmallChange, against the sign of
            // delta. For example, 3 lines x SmallChange 1 with delta 120 moves up by 3.
            int newPoint = origPos.Y + (SystemInformation.MouseWheelScrollLines *
                GetVerticalScrollBar().SmallChange * (-Math.Sign(delta)));

            if(newPoint < 0)
            {
                newPoint = 0;
            }

            if(newPoint > GetVerticalMaxScrollValue())
            {
                newPoint = GetVerticalMaxScrollValue();
            }

            SetScrollPosition(new Point(origPos.X, newPoint));
        }
    }

    public virtual void ScrollVerticalLineDown()
    {
        // Scroll one increment.
        if (IsVerticalScrollBarVisible())
        {
            // Line scrolling stops where the page methods stop.
            scrollVerticalBar.Value = Math.Min(scrollVerticalBar.Value +
                scrollVerticalBar.SmallChange, GetVerticalMaxScrollValue());
        }
    }

    public virtual void ScrollVerticalLineUp()
    {
        // Scroll one increment
        if (IsVerticalScrollBarVisible())
        {
            scrollVerticalBar.Value = Math.Max(scrollVerticalBar.Value -
                scrollVerticalBar.SmallChange, scrollVerticalBar.Minimum);
        }
    }

    public virtual void ScrollHorizontalLineRight()
    {
        // Scroll one increment
        if (IsHorizontalScrollBarVisible())
        {
            scrollHorizontalBar.Value = Math.Min(scrollHorizontalBar.Value +
                scrollHorizontalBar.SmallChange, GetHorizontalMaxScrollValue());
        }
    }

    public virtual void ScrollHorizontalLineLeft()
    {
        // Scroll one increment.
        if (IsHorizontalScrollBarVisible())
        {
            scrollHorizontalBar.Value = Math.Max(scrollHorizontalBar.Value -
                scrollHorizontalBar.SmallChange, scrollHorizontalBar.Minimum);
        }
    }

    #endregion
}
