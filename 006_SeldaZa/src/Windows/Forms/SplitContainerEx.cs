/*
 * Paints a one-pixel line in SplitterColor across the split container, on top of the normal
 * SplitContainer painting. The line follows the splitter bar and is recomputed from
 * SplitterDistance, SplitterWidth and the client size on every paint.
 */
using System.Windows.Forms;
using System.Drawing;
using System.ComponentModel;

namespace SeldaZa.Windows.Forms
{
    public class SplitContainerEx : SplitContainer
    {
        private Color _SplitterColor = SystemColors.ControlDark;

        public SplitContainerEx()
        {
            // Repaints the whole control on resize, so the line is redrawn at its new length
            // rather than left as a stale part.
            ResizeRedraw = true;
        }

        [Category("Appearance")]
        [DefaultValue(typeof(Color), "ControlDark")]
        public Color SplitterColor
        {
            get => _SplitterColor;
            set
            {
                // Only a real change triggers Refresh, so setting the same colour does not cause a
                // repaint.
                if (_SplitterColor != value)
                {
                    _SplitterColor = value;
                    Refresh();
                }
            }
        }

        protected override void OnPaintBackground(PaintEventArgs e)
        {
            base.OnPaintBackground(e);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);

            // No line is drawn when it would match the background colour.
            if (_SplitterColor != BackColor)
            {
                using (Pen p = new Pen(_SplitterColor))
                {
                    int x1, y1, x2, y2;
                    // Horizontal: SplitterDistance 100 and SplitterWidth 4 give y = 103, the last
                    // pixel row of the splitter band, drawn across the full client width.
                    if (Orientation == Orientation.Horizontal)
                    {
                        x1 = 0;
                        y1 = SplitterDistance + SplitterWidth - 1;
                        x2 = ClientSize.Width;
                        y2 = y1;
                    }
                    else
                    {
                        // Vertical: the same numbers give x = 103, the last pixel column of the
                        // band, drawn down the full client height.
                        x1 = SplitterDistance + SplitterWidth - 1;
                        y1 = 0;
                        x2 = x1;
                        y2 = ClientSize.Height;
                    }
                    e.Graphics.DrawLine(p, x1, y1, x2, y2);
                }
            }
        }

        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void ResetSplitterColor()
        {
            SplitterColor = SystemColors.ControlDark;
        }
    }
}
