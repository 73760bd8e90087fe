/*
 * Paints a flat, rounded button look on top of the base SButtonRenderer by overriding its three
 * hooks. The arrow and text overrides only pick a colour from the push-button state and write it
 * into the event args before the base draws. The background override draws the frame and fill
 * itself. Hot and Pressed share a DodgerBlue accent, Disabled uses a faint translucent slate grey,
 * and the remaining states use the system hot-track colour. The background geometry is inset one
 * or two pixels from the client area.
 */
using System.Drawing;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;
using static SeldaZa.Drawing.GraphicsPathUtils;

namespace SeldaZa.Windows.Forms
{
    public class SButtonCustomRenderer : SButtonRenderer
    {
        public SButtonCustomRenderer()
            : base()
        {
        }

        protected override void OnRenderArrow(SButtonArrowRendererEventArgs e)
        {
            // Alpha 33 out of 255 makes the disabled arrow a barely visible grey; OnRenderText
            // repeats the same state-to-colour mapping, so arrow and text match.
            Color arrowColor = e.State == PushButtonState.Hot || e.State == PushButtonState.Pressed ? Color.DodgerBlue :
                            e.State == PushButtonState.Disabled ? Color.FromArgb(33, Color.SlateGray) : SystemColors.HotTrack;

            e.ArrowColor = arrowColor;
            // The colour is written into the args before delegating, because the base call
            // receives nothing but these args.
            base.OnRenderArrow(e);
        }

        protected override void OnRenderBackground(SButtonRendererEventArgs e)
        {
            // Saved so the caller's smoothing mode can be put back at the end; HighQuality is
            // wanted only for the antialiased rounded curves drawn here.
            System.Drawing.Drawing2D.SmoothingMode smoothingMode = e.Graphics.SmoothingMode;
            e.Graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
            Rectangle rect = e.Button.ClientRectangle;
            // Shrinking by one pixel keeps the stroked frame inside the client area, e.g. a 100x30
            // button gives the rectangle (1,1,98,28).
            rect.Inflate(-1, -1);

            Color normal = SystemColors.HotTrack;
            Color gradient1 = Color.FromArgb(5, Color.SlateGray);
            Color gradient2 = Color.FromArgb(25, Color.SlateGray);
            Color gradient3 = Color.FromArgb(33, Color.SlateGray);
            Color hot = Color.DodgerBlue;
            Color pressed = Color.DodgerBlue;
            Color disabled = Color.FromArgb(33, Color.SlateGray);

            // The outer frame path, reused by each case below that strokes a border.
            using (System.Drawing.Drawing2D.GraphicsPath path = RoundedRectangle.Create(rect, 2, true))
            {
                // Normal has no case, and the Disabled case draws nothing, so neither paints
                // anything in this method.
                switch (e.State)
                {
                    // Default gets only the faint grey outer frame.
                    case PushButtonState.Default:
                        using (Pen pen = new Pen(disabled))
                        {
                            e.Graphics.DrawPath(pen, path);
                        }
                        break;
                    case PushButtonState.Hot:
                        // A second inset, e.g. (1,1,98,28) becoming (2,2,96,26), keeps the
                        // gradient fill inside the outer frame drawn afterwards.
                        rect.Inflate(-1, -1);
                        using (System.Drawing.Drawing2D.GraphicsPath roundedRectanglePath = RoundedRectangle.Create(rect, 2, true))
                        {
                            // The two constructor colours have no effect once InterpolationColors
                            // is set below, which supplies the real vertical gradient from the
                            // button's BackColor at the top to increasingly opaque slate grey.
                            using (System.Drawing.Drawing2D.LinearGradientBrush linearGradientBrush = new System.Drawing.Drawing2D.LinearGradientBrush(rect, Color.SlateGray, Color.SlateGray, System.Drawing.Drawing2D.LinearGradientMode.Vertical))
                            {
                                System.Drawing.Drawing2D.LinearGradientBrush brush = linearGradientBrush;
                                System.Drawing.Drawing2D.ColorBlend blend = new System.Drawing.Drawing2D.ColorBlend();
                                blend.Colors = new Color[] { e.Button.BackColor, gradient1, gradient2, gradient3 };
                                blend.Positions = new float[] { 0f, 0.4355f, 0.435f, 1f };
                                brush.InterpolationColors = blend;
                                e.Graphics.FillPath(linearGradientBrush, roundedRectanglePath);
                            }
                            // Pens from SystemPens are shared by the framework and must not be
                            // disposed, so only a Pen created here for a non-system colour is
                            // disposed afterwards.
                            Pen borderPen = e.Button.BackColor.IsSystemColor ? SystemPens.FromSystemColor(e.Button.BackColor) : new Pen(e.Button.BackColor);
                            e.Graphics.DrawPath(borderPen, roundedRectanglePath);
                            if (!e.Button.BackColor.IsSystemColor)
                            {
                                borderPen.Dispose();
                            }
                        }
                        // Hot ends with the same faint outer frame as Default.
                        using (Pen pen = new Pen(disabled))
                        {
                            e.Graphics.DrawPath(pen, path);
                        }
                        break;
                    case PushButtonState.Pressed:
                        rect.Inflate(-1, -1);
                        // Only a 6-pixel-tall strip across the top, rounded on its top corners
                        // alone, is filled, giving a shaded upper edge; its width is one less than
                        // the inset rectangle, e.g. 96 becomes 95.
                        using (System.Drawing.Drawing2D.GraphicsPath darkRoundedRectanglePath = RoundedRectangle.Create(new Rectangle(rect.Left, rect.Top, rect.Width - 1, 6), 2, RectangleCorners.TopLeftRectangleCorner | RectangleCorners.TopRightRectangleCorner, true))
                        {
                            // The brush rectangle is 7 pixels tall, one more than the strip, so
                            // the gradient runs from 80-alpha slate grey at the top toward
                            // BackColor just past the strip's bottom edge.
                            using (System.Drawing.Drawing2D.LinearGradientBrush linearGradientBrush = new System.Drawing.Drawing2D.LinearGradientBrush(new Rectangle(rect.Left, rect.Top, rect.Width - 1, 7), Color.FromArgb(80, Color.SlateGray), e.Button.BackColor, System.Drawing.Drawing2D.LinearGradientMode.Vertical))
                            {
                                e.Graphics.FillPath(linearGradientBrush, darkRoundedRectanglePath);
                            }
                            Pen borderPen = e.Button.BackColor.IsSystemColor ? SystemPens.FromSystemColor(e.Button.BackColor) : new Pen(e.Button.BackColor);
                            // Unlike Hot, this border is stroked along the outer path, and the
                            // darker grey frame below is then drawn over it.
                            e.Graphics.DrawPath(borderPen, path);
                            if (!e.Button.BackColor.IsSystemColor)
                            {
                                borderPen.Dispose();
                            }
                        }
                        // Alpha 80 makes the pressed frame darker than the alpha-33 frame used for
                        // Default and Hot.
                        using (Pen pen = new Pen(Color.FromArgb(80, Color.SlateGray)))
                        {
                            e.Graphics.DrawPath(pen, path);
                        }
                        break;
                    case PushButtonState.Disabled:
                        disabled = Color.FromArgb(33, Color.SlateGray);
                        break;
                }
            }

            // Restored after the using block so later painting on this Graphics keeps the caller's
            // mode.
            e.Graphics.SmoothingMode = smoothingMode;
        }

        protected override void OnRenderText(SButtonTextRendererEventArgs e)
        {
            // The ForeColor value that the args start with is replaced here, so the text colour
            // depends only on the state.
            Color textColor = e.State == PushButtonState.Hot || e.State == PushButtonState.Pressed ? Color.DodgerBlue :
                            e.State == PushButtonState.Disabled ? Color.FromArgb(33, Color.SlateGray) : SystemColors.HotTrack;

            e.TextColor = textColor;
            base.OnRenderText(e);
        }
    }
}
