/*
 * A Splitter that draws itself: each paint fills the control with BackColor and then draws a
 * one-pixel line in SplitterColor along its bottom or right edge. Double-clicking moves the split
 * back to DefaultDockedSize, but only when that size is positive.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;

namespace SeldaZa.Windows.Forms
{
    public class SplitterEx : Splitter
    {
        private int _DockedDefaultSize;
        private Color _SplitterColor = SystemColors.ControlDark;

        public SplitterEx()
        {
            // A thickness of 4 pixels applies when docked left or right.
            Width = 4;
            // With user painting and AllPaintingInWmPaint, background erasing is left to OnPaint,
            // and double buffering keeps the clear-then-draw sequence from flickering.
            SetStyle(ControlStyles.UserPaint |
                ControlStyles.ResizeRedraw |
                ControlStyles.AllPaintingInWmPaint |
                ControlStyles.OptimizedDoubleBuffer, true);
        }

        [Category("Behavior")]
        [DefaultValue(0)]
        public int DefaultDockedSize
        {
            get => _DockedDefaultSize;
            set => _DockedDefaultSize = value;
        }

        /// <summary>
        /// Top or Bottom docking is horizontal; every other Dock value, including Fill and None,
        /// counts as vertical.
        /// </summary>
        public Orientation Orientation => Dock == DockStyle.Top || Dock == DockStyle.Bottom ?
            Orientation.Horizontal : Orientation.Vertical;

        [Category("Appearance")]
        [DefaultValue(typeof(Color), "ControlDark")]
        public Color SplitterColor
        {
            get => _SplitterColor;
            set
            {
                if (_SplitterColor != value)
                {
                    _SplitterColor = value;
                    Refresh();
                }
            }
        }

        protected override void OnDoubleClick(EventArgs e)
        {
            base.OnDoubleClick(e);
            // Zero or a negative size turns the reset off, and an unchanged position is not set
            // again.
            if (_DockedDefaultSize > 0 && SplitPosition != _DockedDefaultSize)
                SplitPosition = _DockedDefaultSize;
        }

        /// <summary>
        /// Left empty because OnPaint clears the whole surface itself.
        /// </summary>
        protected override void OnPaintBackground(PaintEventArgs e)
        {

        }

        protected override void OnPaint(PaintEventArgs e)
        {
            e.Graphics.Clear(BackColor);
            if (_SplitterColor != BackColor)
            {
                using (Pen p = new Pen(_SplitterColor))
                {
                    Size clientSize = ClientSize;
                    int x1, y1, x2, y2;
                    if (Orientation == Orientation.Horizontal)
                    {
                        x1 = 0;
                        // Horizontal with a client height of 4 gives y = 3, the bottom row;
                        // vertical with a width of 4 gives x = 3, the rightmost column.
                        y1 = clientSize.Height - 1;
                        x2 = clientSize.Width;
                        y2 = y1;
                    }
                    else
                    {
                        x1 = clientSize.Width - 1;
                        y1 = 0;
                        x2 = x1;
                        y2 = clientSize.Height;
                    }
                    e.Graphics.DrawLine(p, x1, y1, x2, y2);
                }
            }
        }
    }
}
