/*
 * Bundles everything a custom draw handler needs to paint one ToolTipCustom popup: the target
 * Graphics, the clip and layout rectangles, colors, fonts and text, plus helpers that draw each
 * part. The constructor checks its inputs and stores them; after that only PaintParts can change.
 * The helpers share the caller's Graphics and can be called in any order. DrawBackground fills the
 * whole clip area, so calling it first keeps it from covering the image and text.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;
namespace SeldaZa.Windows.Forms
{
    /// <summary>
    /// Handled comes from HandledEventArgs and lets a handler report that it did the drawing;
    /// nothing in this class reads it.
    /// </summary>
    public class ToolTipDrawEventArgs : System.ComponentModel.HandledEventArgs
    {
        private ToolTipCustom associatedToolTip;
        private Control associatedControl;
        private System.Drawing.Color backColor;
        private System.Drawing.Rectangle clipBounds;
        private System.Drawing.Rectangle bounds;
        private System.Drawing.Font font;
        private System.Drawing.Color foreColor;
        private System.Drawing.Graphics graphics;
        private System.Drawing.Rectangle imageBounds;
        private ToolTipPaintParts paintParts;
        private System.Drawing.Rectangle textBounds;
        private System.Drawing.Rectangle titleBounds;
        private System.Drawing.Font titleFont;
        private string toolTipText;
        /// <summary>
        /// Only associatedToolTip and graphics are required; the control, fonts and text may be
        /// null. Title bounds and title font have no public getters and are used only by DrawTitle.
        /// </summary>
        public ToolTipDrawEventArgs(System.Drawing.Graphics graphics, System.Drawing.Rectangle clipBounds, ToolTipCustom associatedToolTip, Control associatedControl, System.Drawing.Rectangle bounds, System.Drawing.Rectangle imageBounds, System.Drawing.Rectangle textBounds, string toolTipText, System.Drawing.Color backColor, System.Drawing.Color foreColor, System.Drawing.Font font, System.Drawing.Rectangle titleBounds, System.Drawing.Font titleFont, ToolTipPaintParts paintParts)
        {
            if (associatedToolTip == null)
                throw new ArgumentNullException("associatedToolTip");
            if (graphics == null)
                throw new ArgumentNullException("graphics");
            // Masking with the complement of All leaves any bit that All does not contain, so any
            // such bit is rejected. Zero, meaning no parts, passes.
            if((paintParts & ~ToolTipPaintParts.All) != 0)
                throw new ArgumentException("InvalidToolTipPaintPartsCombination.", "paintParts");
            this.associatedToolTip = associatedToolTip;
            this.associatedControl = associatedControl;
            this.backColor = backColor;
            this.bounds = bounds;
            this.clipBounds = clipBounds;
            this.font = font;
            this.foreColor = foreColor;
            this.graphics = graphics;
            this.imageBounds = imageBounds;
            this.paintParts = paintParts;
            this.textBounds = textBounds;
            this.titleBounds = titleBounds;
            this.titleFont = titleFont;
            this.toolTipText = toolTipText;
        }
        public ToolTipCustom AssociatedToolTip => this.associatedToolTip;
        public Control AssociatedControl => this.associatedControl;
        public System.Drawing.Color BackColor => this.backColor;
        public System.Drawing.Rectangle Bounds => this.bounds;
        public System.Drawing.Rectangle ClipBounds => this.clipBounds;
        public System.Drawing.Font Font => this.font;
        public System.Drawing.Color ForeColor => this.foreColor;
        public System.Drawing.Graphics Graphics => this.graphics;
        public System.Drawing.Rectangle ImageBounds => this.imageBounds;
        /// <summary>
        /// Only this property is writable, so a handler can change which parts are marked for
        /// painting.
        /// </summary>
        public ToolTipPaintParts PaintParts { get { return this.paintParts; } set { this.paintParts = value; } }
        public System.Drawing.Rectangle TextBounds => this.textBounds;
        public string ToolTipText => this.toolTipText;
        /// <summary>
        /// With useVisualStyle true and themes available, the themed tooltip background is drawn.
        /// Without themes it falls back to the flat fill plus a border.
        /// </summary>
        public void DrawBackground(bool useVisualStyle = true)
        {
            if (useVisualStyle)
            {
                if (VisualStyleRenderer.IsSupported)
                {
                    // Fills the full clip area before the themed background is drawn over Bounds,
                    // so any part of the clip area outside Bounds gets the Control color.
                    this.graphics.FillRectangle(System.Drawing.SystemBrushes.Control, this.clipBounds);
                    // ToolTipCustom.Renderer is static and shared, so it may still hold another
                    // part or state from earlier use. Parameters are reset only when they differ
                    // from Standard/Normal.
                    if (ToolTipCustom.Renderer.Part != (int)ToolTipPart.Standard || ToolTipCustom.Renderer.State != (int)ToolTipStandardState.Normal)
                        ToolTipCustom.Renderer.SetParameters(VisualStyleElement.ToolTip.Standard.Normal);
                    ToolTipCustom.Renderer.DrawBackground(this.graphics, this.bounds);
                }
                else
                {
                    // The recursive call takes the flat path and fills with BackColor. DrawBorder
                    // then adds the frame the theme would otherwise have supplied.
                    this.DrawBackground(false);
                    this.DrawBorder(false);
                }
            }
            else
            {
                using (System.Drawing.Brush brush = new System.Drawing.SolidBrush(this.backColor))
                    this.graphics.FillRectangle(brush, this.clipBounds);
            }
        }
        /// <summary>
        /// Draws a solid single-line frame in SystemColors.WindowFrame around Bounds.
        /// </summary>
        public void DrawBorder(bool useVisualStyle = true)
        {
            ControlPaint.DrawBorder(this.graphics, this.bounds, System.Drawing.SystemColors.WindowFrame, ButtonBorderStyle.Solid);
        }
        public void DrawImage()
        {
            if (this.associatedToolTip.Image != null)
            {
                System.Drawing.Graphics g = this.graphics;
                // The Graphics belongs to the caller, so the smoothing and interpolation modes are
                // saved here and restored after the image is scaled into ImageBounds. Nothing is
                // drawn when the tooltip has no Image.
                SmoothingMode sm = g.SmoothingMode;
                InterpolationMode im = g.InterpolationMode;
                g.SmoothingMode = SmoothingMode.HighQuality;
                g.InterpolationMode = InterpolationMode.HighQualityBicubic;
                g.DrawImage(this.associatedToolTip.Image, this.imageBounds);
                g.SmoothingMode = sm;
                g.InterpolationMode = im;
            }
        }
        public void DrawText()
        {
            // HidePrefix shows '&' literally instead of as a mnemonic. Long text is vertically
            // centred in TextBounds and cut at a word with an ellipsis, with no extra padding.
            this.DrawText(TextFormatFlags.HidePrefix | TextFormatFlags.VerticalCenter | TextFormatFlags.WordEllipsis | TextFormatFlags.NoPadding);
        }
        public void DrawText(TextFormatFlags flags)
        {
            TextRenderer.DrawText(this.graphics, this.toolTipText, this.font, this.textBounds, this.foreColor, flags);
        }
        public void DrawTitle()
        {
            this.DrawTitle(TextFormatFlags.HidePrefix | TextFormatFlags.VerticalCenter | TextFormatFlags.WordEllipsis | TextFormatFlags.NoPadding);
        }
        public void DrawTitle(TextFormatFlags flags)
        {
            // Draws the tooltip's Title, not ToolTipText, in TitleFont inside the title bounds,
            // using the same ForeColor as the body text.
            TextRenderer.DrawText(this.graphics, this.associatedToolTip.Title, this.titleFont, this.titleBounds, this.foreColor, flags);
        }
    }
}
