/*
 * Carries what a SButtonRenderer paint step needs: the button, the Graphics to draw on, the bounds
 * and the push-button state. The two derived classes add text-specific or arrow-specific values.
 * Each constructor chain ends in one full constructor, and the shorter overloads fill gaps from
 * the button itself (its ClientRectangle, Text, Font and ForeColor) or from static SButtonRenderer
 * helpers for text format, text bounds and drop-down bounds. Properties with public setters, such
 * as State, TextColor and ArrowColor, let an overriding renderer adjust values before passing the
 * args on. Button, Graphics, Bounds, Text and TextFormat are fixed once built.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;

namespace SeldaZa.Windows.Forms
{
    public class SButtonRendererEventArgs : EventArgs
    {
        /// <summary>
        /// Defaults to the whole client area and PushButtonState.Normal, with focus and keyboard
        /// cues off.
        /// </summary>
        public SButtonRendererEventArgs(SButton button, Graphics graphics)
            : this(button, graphics, button.ClientRectangle, PushButtonState.Normal)
        {
        }

        public SButtonRendererEventArgs(SButton button, Graphics graphics, PushButtonState state)
            : this(button, graphics, button.ClientRectangle, state)
        {
        }

        public SButtonRendererEventArgs(SButton button, Graphics graphics, Rectangle bounds, PushButtonState state)
            : this(button, graphics, bounds, state, false, false)
        {
        }

        /// <summary>
        /// The only constructor that assigns the properties; every other overload in this class
        /// chains to it.
        /// </summary>
        public SButtonRendererEventArgs(SButton button, Graphics graphics, Rectangle bounds, PushButtonState state, bool focusRect, bool keyboardState)
        {
            Bounds = bounds;
            Button = button;
            Graphics = graphics;
            State = state;
            FocusCues = focusRect;
            KeyboardCues = keyboardState;
        }

        /// <summary>
        /// Set from the focusRect parameter, so it stays false unless the six-argument constructor
        /// is used or it is assigned later.
        /// </summary>
        public bool FocusCues { get; set; }

        /// <summary>
        /// Text args built from these args forward this flag to SButtonRenderer.GetTextFormat.
        /// </summary>
        public bool KeyboardCues { get; set; }

        public Rectangle Bounds { get; private set; }

        public SButton Button { get; private set; }

        public Graphics Graphics { get; private set; }

        public PushButtonState State { get; set; }
    }

    public class SButtonTextRendererEventArgs : SButtonRendererEventArgs
    {
        public SButtonTextRendererEventArgs(SButton button, Graphics graphics, Rectangle textBounds)
            : this(button, graphics, textBounds, PushButtonState.Normal)
        {
        }

        /// <summary>
        /// This overload calls GetTextFormat with the button alone, without the keyboard-cue flag
        /// that the args-based overloads pass.
        /// </summary>
        public SButtonTextRendererEventArgs(SButton button, Graphics graphics, Rectangle textBounds, PushButtonState state)
            : this(button, graphics, button.ClientRectangle, button.Text, textBounds, button.Font, button.ForeColor, SButtonRenderer.GetTextFormat(button), state)
        {
        }

        /// <summary>
        /// The text colour starts as the supplied foreColor, and renderers may overwrite TextColor
        /// before drawing, as SButtonCustomRenderer does.
        /// </summary>
        public SButtonTextRendererEventArgs(SButton button, Graphics graphics, Rectangle bounds, string text, Rectangle textBounds, Font font, Color foreColor, TextFormatFlags textFormat, PushButtonState state)
            : base(button, graphics, bounds, state)
        {
            Text = text;
            TextBounds = textBounds;
            TextColor = foreColor;
            TextFont = font;
            TextFormat = textFormat;
        }

        public SButtonTextRendererEventArgs(SButtonRendererEventArgs e, string text, Rectangle textBounds, Font font, Color foreColor, TextFormatFlags textFormat)
            : this(e.Button, e.Graphics, e.Bounds, text, textBounds, font, foreColor, textFormat, e.State)
        {
        }

        public SButtonTextRendererEventArgs(SButtonRendererEventArgs e, Rectangle textBounds)
            : this(e.Button, e.Graphics, e.Bounds, e.Button.Text, textBounds, e.Button.Font, e.Button.ForeColor, SButtonRenderer.GetTextFormat(e.Button, e.KeyboardCues), e.State)
        {
        }

        /// <summary>
        /// Derives both the text bounds and the text format from the renderer's static helpers, so
        /// only general paint args are needed.
        /// </summary>
        public SButtonTextRendererEventArgs(SButtonRendererEventArgs e)
            : this(e.Button, e.Graphics, e.Bounds, e.Button.Text, SButtonRenderer.GetTextBounds(e.Button), e.Button.Font, e.Button.ForeColor, SButtonRenderer.GetTextFormat(e.Button, e.KeyboardCues), e.State)
        {
        }

        public string Text { get; private set; }

        public Rectangle TextBounds { get; set; }

        public Color TextColor { get; set; }

        public Font TextFont { get; set; }

        public TextFormatFlags TextFormat { get; private set; }
    }

    public class SButtonArrowRendererEventArgs : SButtonRendererEventArgs
    {
        public SButtonArrowRendererEventArgs(SButton button, Graphics graphics)
            : this(button, graphics, button.ClientRectangle, PushButtonState.Normal)
        {
        }

        public SButtonArrowRendererEventArgs(SButton button, Graphics graphics, PushButtonState state)
            : this(button, graphics, button.ClientRectangle, state)
        {
        }

        /// <summary>
        /// Arrow bounds come from SButtonRenderer.GetDropDownBounds, and the colour comes from the
        /// button's ForeColor until a renderer replaces it.
        /// </summary>
        public SButtonArrowRendererEventArgs(SButton button, Graphics graphics, Rectangle bounds, PushButtonState state)
            : this(button, graphics, bounds, SButtonRenderer.GetDropDownBounds(button), button.ForeColor, state)
        {
        }

        /// <summary>
        /// The base constructor stores button, graphics, bounds and state; this one stores only the
        /// arrow geometry and colour.
        /// </summary>
        public SButtonArrowRendererEventArgs(SButton button, Graphics graphics, Rectangle bounds, Rectangle arrowBounds, Color arrowColor, PushButtonState state)
            : base(button, graphics, bounds, state)
        {
            ArrowBounds = arrowBounds;
            ArrowColor = arrowColor;
        }

        public SButtonArrowRendererEventArgs(SButtonRendererEventArgs e, Rectangle arrowBounds, Color arrowColor)
            : this(e.Button, e.Graphics, e.Bounds, arrowBounds, arrowColor, e.State)
        {
        }

        /// <summary>
        /// Keeps the caller's arrow bounds but takes the colour from the button's ForeColor.
        /// </summary>
        public SButtonArrowRendererEventArgs(SButtonRendererEventArgs e, Rectangle arrowBounds)
            : this(e.Button, e.Graphics, e.Bounds, arrowBounds, e.Button.ForeColor, e.State)
        {
        }

        public SButtonArrowRendererEventArgs(SButtonRendererEventArgs e)
            : this(e.Button, e.Graphics, e.Bounds, SButtonRenderer.GetDropDownBounds(e.Button), e.Button.ForeColor, e.State)
        {
        }

        public Rectangle ArrowBounds { get; set; }

        public Color ArrowColor { get; set; }
    }
}
