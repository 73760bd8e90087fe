/*
 * Extends the standard picture box so the quality settings GDI+ uses when drawing its image can be
 * chosen per control. Four properties store compositing, interpolation, pixel offset and smoothing
 * modes; each setter rejects Invalid and asks for a repaint when the value changes. OnPaint copies
 * every non-Default setting onto the event's Graphics, then lets the base class draw with them.
 * Whether a setter repaints depends on a private state field of the base class, read through
 * reflection.
 */
using System;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Drawing.Drawing2D;
using System.Reflection;
using System.Windows.Forms;

namespace SeldaZa.Windows.Forms
{
    public class PictureBoxHQ:PictureBox
    {
        /// <summary>
        /// 渲染质量
        /// </summary>
        private CompositingQuality composingQuality;
        /// <summary>
        /// Fields start at zero, which is each enum's Default member, so they match the
        /// DefaultValue attributes without explicit initialisation.
        /// </summary>
        private InterpolationMode interpolationMode;
        private PixelOffsetMode pixelOffsetMode;
        private SmoothingMode smoothingMode;

        [DefaultValue(CompositingQuality.Default)]
        public CompositingQuality CompositingQuality
        {
            get { return composingQuality; }
            set {
                // Invalid is refused when assigned, so OnPaint never has to handle it.
                if (value == CompositingQuality.Invalid)
                {
                    throw new Exception("Invalid is not allowed !");
                }
                // Assigning the current value again does nothing and causes no repaint.
                if (composingQuality != value)
                {
                    composingQuality = value;
                    // The repaint is skipped while the base control's state has bit mask 0x40 set.
                    // The new value is still stored and takes effect on the next paint.
                    if (!PictureBoxSate[0x40])
                    {
                        Invalidate();
                    }
                }
            }
        }
        [DefaultValue(InterpolationMode.Default)]
        public InterpolationMode InterpolationMode
        {
            get { return interpolationMode; }
            set 
            {
                if (value == InterpolationMode.Invalid)
                {
                    throw new Exception("Invalid is not allowed !");
                }
                if (interpolationMode != value)
                {
                    interpolationMode = value;
                    // Same store-then-repaint rule as CompositingQuality.
                    if (!PictureBoxSate[0x40])
                    {
                        this.Invalidate();
                    }
                }
            }
        }
        [DefaultValue(PixelOffsetMode.Default)]
        public PixelOffsetMode PixelOffsetMode
        {
            get { return pixelOffsetMode; }
            set 
            {
                if (value == PixelOffsetMode.Invalid)
                {
                    throw new Exception("Invalid is not allowed !");
                }
                if (pixelOffsetMode != value)
                {
                    pixelOffsetMode = value;
                    if (!PictureBoxSate[0x40])
                    {
                        this.Invalidate();
                    }
                }
            }
        }
        [DefaultValue(SmoothingMode.Default)]
        public SmoothingMode SmoothingMode
        {
            get { return smoothingMode; }
            set 
            {
                if (value == SmoothingMode.Invalid)
                {
                    throw new Exception("Invalid is not allowed !");
                }
                if (smoothingMode != value)
                {
                    smoothingMode = value;
                    if (!PictureBoxSate[0x40])
                    {
                        this.Invalidate();
                    }
                }
            }
        }

        /// <summary>
        /// Looks up the base class's private pictureBoxState field on every read. BitVector32 is a
        /// struct, so the result is a copy and can only be queried.
        /// </summary>
        private BitVector32 PictureBoxSate
        {
            get
            {
                return (BitVector32)typeof(PictureBox).GetField("pictureBoxState", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(this);
            }
        } 
        protected override void OnPaint(PaintEventArgs pe)
        {
            // A Default setting is skipped, so Graphics keeps whatever value the paint event
            // supplied.
            if (composingQuality != CompositingQuality.Default)
            {
                pe.Graphics.CompositingQuality = composingQuality;

            }

            if (interpolationMode != InterpolationMode.Default)
            {
                pe.Graphics.InterpolationMode = interpolationMode;
            }
            if (pixelOffsetMode != PixelOffsetMode.Default)
            {
                pe.Graphics.PixelOffsetMode = pixelOffsetMode;
            }
            if (smoothingMode != SmoothingMode.Default)
            {
                pe.Graphics.SmoothingMode = smoothingMode;
            }
            // Called last because the base draws the image, and it must see the settings applied
            // above.
            base.OnPaint(pe);
        }
    }
}
