/*
 * Paints a drop-down button in a flat style, with a frame and fill that depend on the push-button
 * state. DrawButton clears to the back color and draws rounded outlines and gradients for the
 * current state. It then draws the text, the drop-down glyph and the focus rectangle in a
 * state-dependent accent color. DrawDropDown(g) maps the current state to the same accent colors,
 * so the glyph matches when it is drawn on its own.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;
using SeldaZa.Drawing;

namespace SeldaZa.Windows.Forms
{
    public class DropDownButtonCustomRenderer : DropDownButtonRenderer
    {
        public DropDownButtonCustomRenderer(DropDownButton button) : base(button)
        {
        }

        public override void DrawButton(Graphics g, PushButtonState state)
        {
            // Clearing to the back color erases the previous state's frame; Normal relies on this
            // and draws nothing more.
            g.Clear(Button.BackColor);
            // Smoothing is raised only for the rounded paths and restored before text and glyph
            // are drawn, so they keep the caller's mode.
            var oldSmoothingMode = g.SmoothingMode;
            g.SmoothingMode = SmoothingMode.HighQuality;
            Rectangle r = Button.ClientRectangle;
            // Shrinking by one pixel keeps the outline stroke inside the client area, e.g. a
            // 100x30 client gives a 98x28 rectangle at (1,1).
            r.Inflate(-1, -1);
            // Default accent for text and glyph; Hot and Pressed switch to DodgerBlue and Disabled
            // to a faint SlateGray.
            var color = SystemColors.HotTrack;
            using (var path = GraphicsPathUtils.RoundedRectangle.Create(r, 2, true))
            {
                switch (state)
                {
                    case PushButtonState.Normal:
                        break;
                    case PushButtonState.Default:
                        using (var pen = new Pen(Color.FromArgb(33, Color.SlateGray))) g.DrawPath(pen, path);
                        break;
                    case PushButtonState.Hot:
                        // One more pixel inward, so the gradient fill sits inside the outer
                        // outline drawn below.
                        r.Inflate(-1, -1);
                        using (var path2 = GraphicsPathUtils.RoundedRectangle.Create(r, 2, true))
                        {
                            using (var brush = new LinearGradientBrush(r, Color.SlateGray, Color.SlateGray, LinearGradientMode.Vertical))
                            {
                                var cBlend = new ColorBlend();
                                // The blend fades from the back color at the top to nearly clear
                                // gray in the middle, then steps up to alpha 25 and ramps to alpha
                                // 33 at the bottom.
                                cBlend.Colors = new Color[4] { Button.BackColor, Color.FromArgb(5, Color.SlateGray), Color.FromArgb(25, Color.SlateGray), Color.FromArgb(33, Color.SlateGray) };
                                cBlend.Positions = new float[4] { 0.0f, 0.4355f, 0.4350f, 1.0f };
                                brush.InterpolationColors = cBlend;
                                g.FillPath(brush, path2);
                            }
                            
                            // System colors come from shared SystemPens, which are left
                            // undisposed; only a pen created here is disposed afterwards.
                            var pen = Button.BackColor.IsSystemColor ? SystemPens.FromSystemColor(Button.BackColor) : new Pen(Button.BackColor);
                            g.DrawPath(pen, path2);
                            if (!Button.BackColor.IsSystemColor) pen.Dispose();
                        }
                        using (var pen = new Pen(Color.FromArgb(33, Color.SlateGray))) g.DrawPath(pen, path);
                        color = Color.DodgerBlue;
                        break;
                    case PushButtonState.Pressed:
                        r.Inflate(-1, -1);
                        // A 6-pixel strip with rounded top corners, filled from alpha 80 gray down
                        // to the back color, gives a shadowed top edge.
                        using (var path2 = GraphicsPathUtils.RoundedRectangle.Create(new Rectangle(r.Left, r.Top, r.Width - 1, 6), 2, GraphicsPathUtils.RectangleCorners.Top, true))
                        {
                            using (var brush = new LinearGradientBrush(new Rectangle(r.Left, r.Top, r.Width-1, 7), Color.FromArgb(80, Color.SlateGray), Button.BackColor, LinearGradientMode.Vertical))
                                g.FillPath(brush, path2);
                            var pen = Button.BackColor.IsSystemColor ? SystemPens.FromSystemColor(Button.BackColor) : new Pen(Button.BackColor);
                            g.DrawPath(pen, path);
                            if (!Button.BackColor.IsSystemColor) pen.Dispose();
                        }
                        using (var pen = new Pen(Color.FromArgb(80, Color.SlateGray))) g.DrawPath(pen, path);
                        color = Color.DodgerBlue;
                        break;
                    case PushButtonState.Disabled:
                        color = Color.FromArgb(33, Color.SlateGray);
                        break;
                }
            }
            g.SmoothingMode = oldSmoothingMode;            
            DrawText(g, color);
            DrawDropDown(g, color);
            // The focus rectangle is drawn 3 pixels in, inside the rounded outline.
            if (ShouldDrawFocusRect(Button))
            {
                r = Button.ClientRectangle;
                r.Inflate(-3, -3);
                ControlPaint.DrawFocusRectangle(g, r);
            }
        }

        public override void DrawDropDown(Graphics g)
        {
            var state = GetState();
            // Same state-to-color mapping as DrawButton, so a glyph repaint alone matches a full
            // button paint.
            var color = state == PushButtonState.Hot || state == PushButtonState.Pressed ? Color.DodgerBlue : state == PushButtonState.Disabled ? Color.FromArgb(33, Color.SlateGray) : SystemColors.HotTrack;
            base.DrawDropDown(g, color);
        }
    }
}
