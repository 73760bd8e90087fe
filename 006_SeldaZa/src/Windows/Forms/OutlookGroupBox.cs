/*
 * Draws a panel header: the Text in a title font, a horizontal line from the end of the text to
 * the right edge, and an optional Icon or Image at the left below the title. Padding is kept in
 * step with the header so child controls sit below the title and to the right of the picture.
 * UpdateClientPadding recomputes Padding from the title font, while the Icon and Image setters
 * shift its left edge directly. Icon and Image exclude each other, since setting one clears the
 * other. Style Group switches to a Segoe UI title, a fixed blue title colour and a translucent
 * blue line.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace SeldaZa.Windows.Forms
{
  [DefaultProperty("Text")]
  public class OutlookGroupBox : Panel
  {
    #region Fields

    private Icon kIcon;
    private Image kImage;
    private Font kTitleFont;
    private OutlookGroupBoxStyle kStyle;
    private IContainer components;
    private Color kLineColor = SystemColors.Highlight;

    #endregion

    #region Initialization

    public OutlookGroupBox()
    {
      InitializeComponent();
      SetStyles();
    }

    /// <summary>
    /// Adding to the container ties this control's disposal to it, so container must not be null.
    /// </summary>
    public OutlookGroupBox(IContainer container)
    {
      container.Add(this);
      InitializeComponent();
      SetStyles();
    }

    #endregion

    #region Accessors

    [Browsable(true), Category("Appearance"), DefaultValue(null)]
    public Icon Icon
    {
      get { return kIcon; }
      set
      {
        if (kIcon != value)
        {
          // Each picture reserves its width plus 4 pixels on the left. Example: from Padding.Left
          // 4, a 16-pixel icon makes it 24; setting a 32-pixel Image then subtracts 20 and adds 36
          // for 40, and clears Icon.
          if (kIcon != null)
            Padding = new Padding(Padding.Left - (kIcon.Width + 4), Padding.Top, Padding.Right, Padding.Bottom);

          kIcon = value;

          if (value != null)
          {
            if (kImage != null)
              Padding = new Padding(Padding.Left - (kImage.Width + 4), Padding.Top, Padding.Right, Padding.Bottom);
            kImage = null;
            Padding = new Padding(Padding.Left + value.Width + 4, Padding.Top, Padding.Right, Padding.Bottom);
          }

          Invalidate();
        }
      }
    }

    [Browsable(true), Category("Appearance"), DefaultValue(null)]
    public Image Image
    {
      get { return kImage; }
      set
      {
        if (kImage != value)
        {
          if (kImage != null)
            Padding = new Padding(Padding.Left - (kImage.Width + 4), Padding.Top, Padding.Right, Padding.Bottom);

          kImage = value;

          if (value != null)
          {
            if (kIcon != null)
              Padding = new Padding(Padding.Left - (kIcon.Width + 4), Padding.Top, Padding.Right, Padding.Bottom);
            kIcon = null;
            Padding = new Padding(Padding.Left + value.Width + 4, Padding.Top, Padding.Right, Padding.Bottom);
          }

          Invalidate();
        }
      }
    }

    [Browsable(true), Category("Appearance"), DefaultValue(typeof(SystemColors), "Highlight")]
    public Color LineColor
    {
      get { return kLineColor; }
      set
      {
        if (kLineColor != value)
        {
          kLineColor = value;
          Invalidate();
        }
      }
    }

    [DefaultValue(typeof(OutlookGroupBoxStyle), "Outlook"), Category("Appearance")]
    public OutlookGroupBoxStyle Style
    {
      get { return kStyle; }
      set
      {
        if (kStyle != value)
        {
          kStyle = value;

          if (value == OutlookGroupBoxStyle.Group)
          {
            // The title size is the body size rounded down plus one, so 8.25 gives 9 pt.
            kTitleFont = new Font("Segoe UI", (float)Math.Floor(Font.Size) + 1, Font.Style);
            kLineColor = Color.FromArgb(80, 0, 51, 153);
          }
          else
          {
            Font f = Font;
            kTitleFont = new Font(f.FontFamily, f.Size + 2, f.Style);

            // The translucent colour works as a marker: leaving Group resets the line to Highlight
            // only if it still has this exact value, so a LineColor chosen after the switch is
            // kept.
            if (kLineColor == Color.FromArgb(80, 0, 51, 153))
              kLineColor = SystemColors.Highlight;
          }

          Refresh();
          UpdateClientPadding();
        }
      }
    }

    [Browsable(true), DesignerSerializationVisibility(DesignerSerializationVisibility.Visible), Bindable(true)]
    public new string Text
    {
      get { return base.Text; }
      set
      {
        if (base.Text != value)
        {
          base.Text = value;
          Invalidate();
        }
      }
    }

    /// <summary>
    /// Created lazily at the body size plus 2 points, so 8.25 gives 10.25. The UpdateClientPadding
    /// call inside reads TitleFont again but finds kTitleFont already set, so it does not recurse.
    /// </summary>
    Font TitleFont
    {
      get
      {
        if (kTitleFont == null)
        {
          Font f = Font;
          kTitleFont = new Font(f.FontFamily, f.Size + 2, f.Style);
          UpdateClientPadding();
        }

        return kTitleFont;
      }
      set
      {
        if (kTitleFont != value)
        {
          kTitleFont = value;
          UpdateClientPadding();
          Invalidate();
        }
      }
    }

    #endregion

    #region Methods

    protected override void OnPaint(PaintEventArgs e)
    {
      base.OnPaint(e);

      SmoothingMode old = e.Graphics.SmoothingMode;
      e.Graphics.SmoothingMode = SmoothingMode.AntiAlias;

      Size size = new Size(ClientSize.Width - 10, 0);
      Size measured = TextRenderer.MeasureText(e.Graphics, Text, TitleFont, size, TextFormatFlags.EndEllipsis);
      TextRenderer.DrawText(e.Graphics, Text, TitleFont, new Point(1, 1), kStyle == OutlookGroupBoxStyle.Group ? Color.FromArgb(0, 51, 153) : ForeColor, TextFormatFlags.EndEllipsis);

      e.Graphics.SmoothingMode = old;

      // The line starts 1 pixel (Group) or 3 pixels past the measured text width and runs to Width
      // - 5 at height (measured + 3) / 2; text 17 pixels high gives y = 10.
      using (Pen pen = new Pen(kLineColor))
        e.Graphics.DrawLine(pen, measured.Width + (kStyle == OutlookGroupBoxStyle.Group ? 1 : 3), (measured.Height + 3) / 2, Width - 5, (measured.Height + 3) / 2);

      if (kImage != null)
      {
        // The x is Padding.Left minus the picture width plus 4, which with padding from
        // UpdateClientPadding lands on the 4-pixel margin; the top is Padding.Top, just below the
        // title. Image is checked first, though the setters keep at most one of the two set.
        e.Graphics.DrawImageUnscaled(kImage, Padding.Left - (kImage.Width + 4), Padding.Top);
      }
      else if (kIcon != null)
      {
        e.Graphics.DrawIconUnstretched(kIcon,
          new Rectangle(Padding.Left - (kIcon.Width + 4), Padding.Top, kIcon.Width, kIcon.Height));
      }
    }

    protected override void OnFontChanged(EventArgs e)
    {
      base.OnFontChanged(e);

      // Group style keeps its own title font when the body font changes; other styles rebuild the
      // title at the body size plus 2.
      if (kStyle != OutlookGroupBoxStyle.Group)
      {
        Font f = Font;
        kTitleFont = new Font(f.FontFamily, f.Size + 2, f.Style);
      }

      UpdateClientPadding();
    }

    void UpdateClientPadding()
    {
      Font font = TitleFont;
      using (Graphics g = CreateGraphics())
      {
        SmoothingMode old = g.SmoothingMode;

        g.SmoothingMode = SmoothingMode.AntiAlias;
        Size size = new Size(this.ClientSize.Width - 11, 0);
        Size measured = TextRenderer.MeasureText(g, Text, font, size, TextFormatFlags.EndEllipsis);

        g.SmoothingMode = old;

        // Example: a title 17 pixels high with a 16-pixel icon gives Padding (24, 22, 4, 4).
        this.Padding = new Padding() { Left = 4 + (kImage != null ? kImage.Width + 4 : kIcon != null ? kIcon.Width + 4 : 0), Top = measured.Height + 4 + 1, Right = 4, Bottom = 4 };
      }
    }

    void SetStyles()
    {
      // Owner-drawn with double buffering, so OnPaint does all drawing without flicker.
      SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
    }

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
    /// The 18-pixel top is a starting value until UpdateClientPadding measures the title.
    /// </summary>
    private void InitializeComponent()
    {
      this.SuspendLayout();
      // 
      // OutlookGroupBox
      // 
      this.Padding = new Padding(4, 18, 4, 4);
      this.ResumeLayout(false);
    }

    #endregion

    #endregion
  }
}
