/*
 * Shows custom-painted tooltips for registered WinForms controls. A Hashtable maps each control to
 * its tip text and mode, and one ToolStripDropDown popup shows the current owner's tip.
 * Registering text hooks the control's handle events, which in turn hook its mouse and focus
 * events. Entering the control starts a show timer whose tick positions and opens the popup; a
 * hide timer, clicks, focus changes or leaving close it. The popup sizes itself from title, text
 * and image, lets Draw handlers paint first, and fades through opacity timers when system menu
 * fading is on. currentOwner, kTopLevelControl and both timers are shared by every show and hide
 * path.
 */
#region Using Directives

using Microsoft.Win32;

using System;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using System.Drawing;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;

using SeldaZa.Utils;

#endregion

namespace SeldaZa.Windows.Forms
{
    /// <summary>
    /// Provides a set of methods, properties and events useful to create custom painted tooltips.
    /// </summary>
    [DefaultEvent("Popup")]
    public class ToolTipCustom : IDisposable
    {
        #region Private Fields

        /// <summary>
        /// The control whose tip is shown or was last shown. Show sets it. HideInternal clears it
        /// only once the cursor is off that control, while RemoveToolTip, RemoveAll and Dispose
        /// clear it outright. While it equals a control, control_MouseEnter starts no timer for
        /// that control, and Show does not reopen it unless its tip is Absolute.
        /// </summary>
        private Control currentOwner;
        private int kInitialDelay;
        private bool kKeepVisibleWhileMouseHover;
        private string kName;
        private static VisualStyleRenderer kRenderer;
        private int kReshowDelay;
        private bool kShowCloseButton;
        private bool kShowOptionButton;
        /// <summary>
        /// Created lazily by StartHideTimer and StartShowTimer. The Stop methods dispose them and
        /// set the field back to null, so the next start builds a fresh timer bound to the new host
        /// control.
        /// </summary>
        private ToolTipTimer kTimerHide;
        private ToolTipTimer kTimerShow;
        private ToolTipDirection kToolTipDirection;
        /// <summary>
        /// Captured from the first control passed to AttachMainEvents and kept afterwards. Once
        /// set, Show opens nothing unless this control contains the focus. When it is a Form, its
        /// Deactivate event hides every tip.
        /// </summary>
        private Control kTopLevelControl;
        private bool kIsDisposed;
        private UserPopup kToolTipWindow;
        /// <summary>
        /// One native window shared by all registered controls. AttachTrackingEvents points it at
        /// the control whose tracking events were attached last, and the popup sends synthetic
        /// mouse moves through it.
        /// </summary>
        private MouseHook mouseHook;
        /// <summary>
        /// Keys are Control and values are TipInfo. SetToolTipInternal only stores entries with
        /// non-empty text, so a present key has a tip to show. Looking up an absent key returns
        /// null, which callers treat as not registered.
        /// </summary>
        private Hashtable tools = new Hashtable();

        private bool kActive = true;

        /// <summary>
        /// Gets or sets whether tooltip is active
        /// </summary>
        [DefaultValue(true)]
        public bool Active
        {
            get { return kActive; }
            set {
                // Only a change does anything. Switching off hides the popup through HideAll;
                // switching back on opens nothing until the next show request.
                if (kActive != value) {
                    kActive = value;
                    if (!value) {
                        HideAll();
                    }
                }
            }
        }

        private bool kAutoSize = true;

        private int kAutomaticDelay = 500;

        /// <summary>
        /// Gets or sets whether automatic delay is enabled
        /// </summary>
        [DefaultValue(500)]
        [RefreshProperties(RefreshProperties.All)]
        public int AutomaticDelay
        {
            get { return kAutomaticDelay; }
            set {
                // Negative input falls back to 500 ms. A changed value becomes InitialDelay and
                // recomputes ReshowDelay and AutoPopDelay through AdjustTimers, replacing any
                // values set on those properties directly.
                if (value < 0) {
                    value = 500;
                }
                if (kAutomaticDelay != value) {
                    kAutomaticDelay = value;
                    AdjustTimers();
                }
            }
        }

        private int kAutoPopDelay = 500;

        /// <summary>
        /// Gets or sets how much a tooltip remains visible
        /// </summary>
        [DefaultValue(5000)]
        [RefreshProperties(RefreshProperties.All)]
        public int AutoPopDelay
        {
            get { return kAutoPopDelay; }
            set {
                // Negative values clamp to 0. TimerShowHandler passes this value to Show as the
                // duration. Show starts a hide timer only for a duration above 0, so 0 keeps a
                // hover tip open until another event hides it.
                if (value < 0) {
                    value = 0;
                }
                if (kAutoPopDelay != value) {
                    kAutoPopDelay = value;
                }
            }
        }

        /// <summary>
        /// Gets or sets whether AutoSize is enabled
        /// </summary>
        [DefaultValue(true)]
        public bool AutoSize
        {
            get { return kAutoSize; }
            set {
                if (kAutoSize != value) {
                    kAutoSize = value;
                    // Turning AutoSize off with a non-empty Size pushes that size to the popup.
                    // The popup's SetBoundsCore then asks CalcPreferredSizeCore, which returns the
                    // stored Size whenever AutoSize is off and Size is not empty.
                    if (!value && kSize != Size.Empty) {
                        kToolTipWindow.Size = Size;
                    }
                }
            }
        }

        /// <summary>
        /// Gets the tooltip background color
        /// </summary>
        public System.Drawing.Color BackColor
        {
            get { return kToolTipWindow.BackColor; }
        }

        /// <summary>
        /// Gets the ContentLayout object used by the tooltip
        /// </summary>
        public ContentLayout ContentLayout
        {
            get
            {
                // Reading this creates the popup's user layout on first access. From then on the
                // popup updates it on opening and resizing, and hit tests it during mouse moves
                // when UseUserContentLayout is true.
                return kToolTipWindow.UserContentLayout;
            }
        }

        /// <summary>
        /// Gets or sets whether the tooltip window has a drop shadow effect
        /// </summary>
        [DefaultValue(true)]
        public bool DropShadowEnabled
        {
            get { return kToolTipWindow.DropShadowEnabled; }
            set { kToolTipWindow.DropShadowEnabled = value; }
        }

        /// <summary>
        /// Gets the tooltip font
        /// </summary>
        public Font Font {
            get { return kToolTipWindow.Font; }
        }

        /// <summary>
        /// Gets the tooltip text color
        /// </summary>
        public Color ForeColor {
            get { return kToolTipWindow.ForeColor; }
        }

        /// <summary>
        /// Gets or sets the image to be displayed in the tooltip window
        /// </summary>
        [DefaultValue(null)]
        [Localizable(true)]
        public Image Image {
            get { return kToolTipWindow.Image; }
            // Setting an image also shows the icon column of the built-in layout.
            // CalcPreferredSizeCore then reserves 20 pixels of width and 16 of height for it.
            set { kToolTipWindow.Image = value; }
        }

        /// <summary>
        /// Gets or sets the delay prior to the tooltip to be shown
        /// </summary>
        [RefreshProperties(RefreshProperties.All)]
        public int InitialDelay
        {
            get { return kInitialDelay; }
            set {
                // Negative values clamp to 0. A zero delay makes control_MouseEnter show the tip
                // at once instead of starting the show timer.
                if (value < 0) {
                    value = 0;
                }
                if (kInitialDelay != value) {
                    kInitialDelay = value;
                }
            }
        }

        /// <summary>
        /// Gets whether the Dispose method has been called
        /// </summary>
        public bool IsDisposed
        {
            get { return kIsDisposed; }
        }

        /// <summary>
        /// Gets or sets whether the tooltip stays visible while the mouse is over it
        /// </summary>
        [DefaultValue(false)]
        public bool KeepVisibleWhileMouseHover
        {
            get { return kKeepVisibleWhileMouseHover; }
            set { kKeepVisibleWhileMouseHover = value; }
        }

        /// <summary>
        /// Gets or sets the internal name of this ToolTip
        /// </summary>
        [DefaultValue(null)]
        public string Name
        {
            get { return kName; }
            set { kName = value; }
        }

        /// <summary>
        /// Shared by all instances. It is created on first read and reset to the standard tooltip
        /// element on later reads, so callers always get that element. Constructing a
        /// VisualStyleRenderer requires visual styles to be available, so reading this without them
        /// throws.
        /// </summary>
        internal static VisualStyleRenderer Renderer
        {
            get
            {
                if (kRenderer == null)
                {
                    kRenderer = new VisualStyleRenderer(VisualStyleElement.ToolTip.Standard.Normal);
                }
                else
                {
                    kRenderer.SetParameters(VisualStyleElement.ToolTip.Standard.Normal);
                }
                return kRenderer;
            }
        }

        /// <summary>
        /// Gets or sets the delay prior to the next tooltip is shown if another tooltip is already visible
        /// </summary>
        [RefreshProperties(RefreshProperties.All)]
        public int ReshowDelay
        {
            get { return kReshowDelay; }
            set {
                // Negative values clamp to 0. A later AutomaticDelay change overwrites this with
                // one fifth of that delay.
                if (value < 0) {
                    value = 0;
                }
                if (kReshowDelay != value) {
                    kReshowDelay = value;
                }
            }
        }

        [DefaultValue(false)]
        public bool ShowAlways
        {
            get; set;
        } = false;

        /// <summary>
        /// Gets or sets whether the first button (if any) should be shown as a close button
        /// </summary>
        [DefaultValue(false)]
        public bool ShowCloseButton
        {
            // The popup reads this when it opens, to show the first button slot, and in its mouse
            // handlers. While it is true, a click hides the tip only when it lands on the close
            // button.
            get { return kShowCloseButton; }
            set { kShowCloseButton = value; }
        }

        /// <summary>
        /// Gets or sets whether the second button (if any) should be shown as an option button
        /// </summary>
        [DefaultValue(false)]
        public bool ShowOptionButton
        {
            // The popup reads this when it opens, to show the second button slot next to the close
            // button. Either slot keeps the caption row visible even without a title.
            get { return kShowOptionButton; }
            set { kShowOptionButton = value; }
        }

        private Size kSize = Size.Empty;

        [DefaultValue(typeof(Size), "0, 0")]
        [Localizable(true)]
        public Size Size
        {
            get { return kSize; }
            set {
                // CalcPreferredSizeCore returns the stored value while AutoSize is off and the
                // value is not empty. The popup is resized here only when AutoSize is off and the
                // new value is Size.Empty. Other changes take effect the next time the popup's
                // bounds are set.
                if (kSize != value) {
                    kSize = value;
                    if (!kAutoSize && value == Size.Empty) {
                        kToolTipWindow.Size = value;
                    }
                }
            }
        }

        /// <summary>
        /// Gets or sets the text to be displayed by the tooltip
        /// </summary>
        [DefaultValue(null)]
        [Localizable(true)]
        public string Text {
            get { return kToolTipWindow.Text; }
            set { kToolTipWindow.Text = value; }
        }

        /// <summary>
        /// Gets or sets the title to be displayed by the tooltip
        /// </summary>
        [DefaultValue(null)]
        [Localizable(true)]
        public string Title {
            get { return kToolTipWindow.Title; }
            set { kToolTipWindow.Title = value; }
        }

        [DefaultValue(typeof(ToolTipDirection), "Default")]
        public ToolTipDirection ToolTipDirection
        {
            // Used by the show timer to position hover tips, and by the Show overloads that take
            // no direction argument.
            get { return kToolTipDirection; }
            set {
                if (kToolTipDirection != value) {
                    kToolTipDirection = value;
                }
            }
        }

        private bool kUseAnimation = true;

        [DefaultValue(true)]
        public bool UseAnimation
        {
            get { return kUseAnimation; }
            set {
                if (kUseAnimation != value) {
                    kUseAnimation = value;
                }
            }
        }

        private bool kUseFading = true;

        [DefaultValue(true)]
        public bool UseFading
        {
            get { return kUseFading; }
            set {
                // Opacity is adjusted only while the popup is hidden; a visible popup keeps its
                // current opacity. Starting at 0 lets OnVisibleChanged fade the popup in on its
                // next show, while starting at 1 shows it fully opaque at once.
                if (kUseFading != value) {
                    kUseFading = value;
                    if (!value) {
                        if (kToolTipWindow != null && !kToolTipWindow.Visible) {
                            kToolTipWindow.Opacity = 1D;
                        }
                    }
                    else {
                        if (kToolTipWindow != null && !kToolTipWindow.Visible) {
                            kToolTipWindow.Opacity = 0D;
                        }
                    }
                }
            }
        }

        private bool kUseUserContentLayout = true;

        /// <summary>
        /// When true, the popup's mouse handlers hit test the user layout as well as the built-in
        /// one. A hit in the built-in layout takes precedence.
        /// </summary>
        [DefaultValue(true)]
        public bool UseUserContentLayout
        {
            get { return kUseUserContentLayout; }
            set { kUseUserContentLayout = value; }
        }

        public bool Visible
        {
            get { return kToolTipWindow.Visible; }
        }
        #endregion

        #region Public Methods

        //----Public Events

        /// <summary>
        /// Occurs when the tooltip is shown
        /// </summary>
        public event EventHandler Popup;

        /// <summary>
        /// Occurs when the tooltip disappears
        /// </summary>
        public event EventHandler Close;

        /// <summary>
        /// Occurs when the tooltip is redrawn
        /// </summary>
        public event ToolTipDrawEventHandler Draw;

        /// <summary>
        /// While true, OnPopup and OnClose raise no events. It is cleared only by ShowInternal's
        /// first show with a direction other than Default, after a silent show and hide with
        /// animation off. Shows with the Default direction leave it set.
        /// </summary>
        private bool neverShown = true;

        //----Construct, dispose

        public ToolTipCustom()
        {
            // kUseFading must be set before the popup is built, because the UserPopup constructor
            // reads it to choose the starting opacity. AdjustTimers then replaces the explicit
            // AutoPopDelay assignment.
            kName = "userToolTip";
            kUseFading = SystemInformation.IsMenuAnimationEnabled && SystemInformation.IsMenuFadeEnabled;
            kToolTipWindow = new UserPopup(this);
            kAutoPopDelay = 500;
            AdjustTimers();
        }

        /// <summary>
        /// Derives all three delays from AutomaticDelay. With the default of 500 ms: ReshowDelay
        /// 500 / 5 = 100, AutoPopDelay 500 * 10 = 5000, InitialDelay 500. The fields are written
        /// directly, so the clamping in the property setters is not applied.
        /// </summary>
        private void AdjustTimers()
        {
            kReshowDelay = kAutomaticDelay / 5;
            kAutoPopDelay = kAutomaticDelay * 10;
            kInitialDelay = kAutomaticDelay;
        }

        /// <summary>
        /// Gets whether the mouse is over the tooltip window or over the (current owner) control of the tooltip
        /// </summary>
        /// <param name="hitTestControl">Wheter to perform hittesting on the owner control of the tooltip</param>
        /// <returns>True if the mouse is over the tooltip window or over the owner control</returns>
        public bool ContainsMouse(bool hitTestControl = true)
        {
            // True only while the popup is visible and the cursor lies inside its client
            // rectangle. With hitTestControl, the window found under the cursor must also be the
            // popup itself, so another window covering that spot makes the result false.
            UserPopup w = kToolTipWindow;
            if (w.Visible) {
                Point mousePosition = Control.MousePosition;
                if (w.ClientRectangle.Contains(w.PointToClient(mousePosition))) {
                    if (hitTestControl) {
                        if (GetControlFromPoint(mousePosition) != w) {
                            return false;
                        }
                    }
                    return true;
                }
            }
            return false;
        }

        public virtual void Dispose(bool disposing)
        {
            // Cleans up only on the first call; later calls do nothing. The timers stop before
            // RemoveAll because RemoveAll ends in HideAll, which still needs the popup. The popup
            // is disposed only after that. Afterwards tools and the popup are null, so members
            // that use them throw NullReferenceException.
            if (!kIsDisposed) {
                if (disposing) {
                    StopShowTimer();
                    StopHideTimer();
                    RemoveAll();
                    tools = null;
                    kToolTipWindow.Dispose();
                    kToolTipWindow = null;
                    if (mouseHook != null) {
                        // Setting the hook's Control to null unsubscribes its handlers from the
                        // control and releases the native handle it was attached to.
                        mouseHook.Control = null;
                        mouseHook = null;
                    }
                    if (kTopLevelControl is System.Windows.Forms.Form) {
                        (kTopLevelControl as System.Windows.Forms.Form).Deactivate -= new EventHandler(topLevelControl_Deactivate);
                    }
                    currentOwner = null;
                }
                kIsDisposed = true;
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Gets the bounds of the tooltip window
        /// </summary>
        /// <returns>The tooltip rectangle if the tooltip is visible, an empty Rectangle otherwise</returns>
        public Rectangle GetBounds()
        {
            if (kToolTipWindow.Visible) {
                return kToolTipWindow.Bounds;
            }
            return Rectangle.Empty;
        }

        /// <summary>
        /// Returns the cached top-level control once one is known. Otherwise it uses the child's
        /// TopLevelControl. When that is null because the control is not yet inside a form, it
        /// walks up Parent to the outermost container. A control with neither a parent nor a
        /// top-level gives null. childControl must not be null, since TopLevelControl is read on it
        /// first.
        /// </summary>
        private Control GetTopLevelControl(Control childControl)
        {
            if (kTopLevelControl == null) {
                Control topContainerControl = null;
                Control parent = childControl;
                topContainerControl = parent.TopLevelControl;
                if (topContainerControl == null && topContainerControl == null && (parent != null && parent.Parent != null)) {
                    while (parent.Parent != null) {
                        parent = parent.Parent;
                    }
                    topContainerControl = parent;
                }
                return topContainerControl;
            }
            else {
                return kTopLevelControl;
            }
        }

        /// <summary>
        /// Gets the text to be display by the tooltip or associated to the specified control
        /// </summary>
        /// <param name="control">The control associated to the info of the tooltip</param>
        /// <returns>The tooltip text if the tooltip has info associated to the control, String.Empty otherwise</returns>
        public string GetToolTip(Control control)
        {
            // A control that was never registered gets String.Empty rather than null. A null
            // control makes the Hashtable indexer throw ArgumentNullException.
            TipInfo info = tools[control] as TipInfo;
            if (info == null) {
                return string.Empty;
            }
            else {
                return info.Text;
            }
        }

        /// <summary>
        /// Sets the tooltip text to associate to the specified control
        /// </summary>
        /// <param name="control">The control to associate the tooltip to</param>
        /// <param name="text">The text to display when hovering the mouse over the control</param>
        public void SetToolTip(Control control, string text)
        {
            // An existing entry is reset to Auto with an empty position. A tip that Show had
            // marked Absolute or SemiAbsolute therefore goes back to being shown on mouse hover.
            TipInfo info = tools[control] as TipInfo;
            if (info != null) {
                info.Text = text;
                info.Position = Point.Empty;
                info.TipType = TipInfo.Type.Auto;
            }
            else {
                info = new TipInfo(text, TipInfo.Type.Auto);
            }
            SetToolTipInternal(control, info);
        }

        /// <summary>
        /// Handles four cases, depending on whether the control is registered and whether the info
        /// has text. A new control with text is stored and its handle events hooked. A registered
        /// control with text has its entry replaced and nothing else. A registered control without
        /// text is removed, hidden if it is the current owner, and its events unhooked. A new
        /// control without text changes nothing.
        /// </summary>
        private void SetToolTipInternal(Control control, TipInfo info)
        {
            if (control == null) {
                throw new ArgumentNullException("control");
            }

            bool containsKey = tools.ContainsKey(control);
            bool infoIsNullEmpty = info == null || string.IsNullOrEmpty(info.Text);

            if (containsKey && infoIsNullEmpty) {
                // Remove the control from the tooltips
                tools.Remove(control);
                if (currentOwner == control) {
                    // Clearing currentOwner after hiding lets a later MouseEnter or Show treat the
                    // control as new again.
                    HideInternal(control, true);
                    currentOwner = null;
                }
            }
            else {
                if (!infoIsNullEmpty) {
                    tools[control] = info;
                }
            }

            if (!infoIsNullEmpty && !containsKey) {
                // Adding new control
                AttachMainEvents(control);
            }
            else if (containsKey && !infoIsNullEmpty) {
                // Updating info of current control
                return;
            }
            else if (containsKey && infoIsNullEmpty) {
                // Removing control
                DetachMainEvents(control);
                DetachTrackingEvents(control);
            }
        }

        /// <summary>
        /// Hides the specified tooltip
        /// </summary>
        /// <param name="control">The associated tooltip to hide</param>
        public void Hide(Control control)
        {
            HideInternal(control, false);
        }

        /// <summary>
        /// Always stops the hide timer. The popup is hidden only when no control owns it, or when
        /// the given control is registered and is the owner; a request from any other control
        /// leaves it open. After hiding, currentOwner is cleared only if the cursor is outside the
        /// control or the window under the cursor is not the control. While the cursor stays on the
        /// owner, Show and control_MouseEnter keep treating it as current and do not reopen it.
        /// </summary>
        protected void HideInternal(Control control, bool noDelay)
        {
            StopHideTimer();
            if (currentOwner == null || (tools[control] != null && currentOwner == control)) {
                kToolTipWindow.Hide();
                if (currentOwner != null && control != null) {
                    Point mousePosition = Control.MousePosition;
                    if (!control.ClientRectangle.Contains(control.PointToClient(mousePosition))) {
                        currentOwner = null;
                        return;
                    }
                    if (GetControlFromPoint(mousePosition) != control) {
                        currentOwner = null;
                        return;
                    }
                }
            }
        }

        public void HideAll()
        {
            // Works on a snapshot of the keys. For the current owner, ownership is kept only when
            // the cursor is inside its client area and the owner is the window under the cursor;
            // otherwise currentOwner is cleared. The popup is hidden in every case.
            StopHideTimer();
            Control[] controls = new Control[tools.Values.Count];
            tools.Keys.CopyTo(controls, 0);

            bool containsMouse = false;
            if (currentOwner == null) {
                currentOwner = null;
            }
            else {
                Point pCursor = Control.MousePosition;
                foreach (Control ctrl in controls) {
                    if (tools[ctrl] != null && currentOwner == ctrl) {
                        bool pointInClient = ctrl.ClientRectangle.Contains(ctrl.PointToClient(pCursor));
                        containsMouse = GetControlFromPoint(pCursor) == ctrl;
                        if (pointInClient) {
                            if (containsMouse) {
                                break;
                            }
                        }
                        currentOwner = null;
                        break;
                    }
                }
            }

            kToolTipWindow.Hide();
        }

        public void Show(string text, Control control, Point position)
        {
            Show(text, control, position.X, position.Y);
        }

        public void Show(string text, Control control, Point position, int duration)
        {
            Show(text, control, position.X, position.Y, duration);
        }

        public void Show(string text, Control control, int x, int y)
        {
            // Overloads without a duration use 25000 ms. Overloads without a direction use the
            // ToolTipDirection property.
            Show(text, control, x, y, 25000);
        }

        public void Show(string text, Control control, int x, int y, int duration)
        {
            Show(text, control, new Point(x, y), kToolTipDirection, duration);
        }

        public void Show(string text, Control control, int x, int y, ToolTipDirection direction)
        {
            Show(text, control, new Point(x, y), direction, 25000);
        }

        public void Show(string text, Control control, Point position, ToolTipDirection direction)
        {
            Show(text, control, position, direction, 25000);
        }

        /// <summary>
        /// The control must not be null, and the direction must pass EnumHelper.IsEnumValid for the
        /// range 0 to 8. A registered control gets the new text and, unless it is already Absolute,
        /// becomes SemiAbsolute. An unregistered control is registered as Absolute; this hooks its
        /// events, but control_MouseEnter will not show it on hover. Empty text removes a
        /// registered entry and hides the current owner instead.
        /// </summary>
        public void Show(string text, Control control, Point position, ToolTipDirection direction, int duration)
        {
            if (control == null) {
                throw new ArgumentNullException("control");
            }
            if (!EnumHelper.IsEnumValid(direction, 0, 8)) {
                throw new ArgumentOutOfRangeException("direction");
            }

            TipInfo info = tools[control] as TipInfo;
            if (info != null) {
                info.Text = text;
                if (info.TipType != TipInfo.Type.Absolute) {
                    info.TipType = TipInfo.Type.SemiAbsolute;
                }
                SetToolTipInternal(control, info);
            } else {
                info = new TipInfo(text, TipInfo.Type.Absolute);
                SetToolTipInternal(control, info);
            }

            if (!string.IsNullOrEmpty(text)) {
                // Opens only when this control is not already the owner (or its tip is Absolute),
                // and the top-level control is unknown or holds the focus. Repeated calls
                // therefore do not reopen a SemiAbsolute tip for the current owner.
                if ((currentOwner != control || info.TipType == TipInfo.Type.Absolute) == true
                    && (kTopLevelControl == null || kTopLevelControl.ContainsFocus) == true
                    ) {

                    bool isVisible = false;
                    // If the popup is already visible, animation is turned off while it is shown
                    // again, so OnClosing and OnVisibleChanged skip their fade logic. Refresh then
                    // repaints the new text, and animation is restored for later shows.
                    if (kToolTipWindow.Visible == true) {
                        isVisible = true;
                        kToolTipWindow.EnableAnimation(false);
                    }

                    currentOwner = control;
                    kToolTipWindow.Text = text;
                    ShowInternal(control, CaclToolTipPosition(control, text, position, direction), direction);
                    if (isVisible) {
                        kToolTipWindow.Refresh();
                    }
                    kToolTipWindow.EnableAnimation(true);
                    // A duration of 0 or less starts no hide timer. The tip then stays until a
                    // hide path closes it.
                    if (duration > 0) {
                        StartHideTimer(control, duration);
                    }
                }
            }
            else {
                Hide(currentOwner);
            }
        }

        public void Show(string text, Control control, int x, int y, ToolTipDirection direction, int duration)
        {
            Show(text, control, new Point(x, y), direction, duration);
        }

        /// <summary>
        /// Default hands the position to the popup with no direction. Other directions map to
        /// ToolStripDropDownDirection, with Top and Bottom using AboveRight and BelowRight. The
        /// first directional show is done as a show and hide with animation off, so OnClosing does
        /// not turn that hide into a fade, and neverShown keeps its events silent. The second show
        /// is the visible one.
        /// </summary>
        public void ShowInternal(Control control, Point position, ToolTipDirection direction)
        {
            if (direction == ToolTipDirection.Default) {
                kToolTipWindow.Show(control, position);
                return;
            }

            ToolStripDropDownDirection dir;
            switch (direction) {
                case ToolTipDirection.AboveLeft: dir = ToolStripDropDownDirection.AboveLeft; break;
                case ToolTipDirection.AboveRight: dir = ToolStripDropDownDirection.AboveRight; break;
                case ToolTipDirection.BelowLeft: dir = ToolStripDropDownDirection.BelowLeft; break;
                case ToolTipDirection.BelowRight: dir = ToolStripDropDownDirection.BelowRight; break;
                case ToolTipDirection.Left: dir = ToolStripDropDownDirection.Left; break;
                case ToolTipDirection.Right: dir = ToolStripDropDownDirection.Right; break;
                case ToolTipDirection.Top: dir = ToolStripDropDownDirection.AboveRight; break;
                case ToolTipDirection.Bottom: dir = ToolStripDropDownDirection.BelowRight; break;
                default: dir = ToolStripDropDownDirection.Default; break;
            }

            if (neverShown) {
                kToolTipWindow.EnableAnimation(false);
                kToolTipWindow.Show(control, position, dir);
                kToolTipWindow.Hide();
                kToolTipWindow.EnableAnimation(true);
                kToolTipWindow.Show(control, position, dir);
                neverShown = false;
            }
            else {
                kToolTipWindow.Show(control, position, dir);
            }
        }
        #endregion

        #region Protected Interface

        /// <summary>
        /// Called from the popup's OnOpened. Raises nothing while neverShown is still set.
        /// </summary>
        protected virtual void OnPopup(EventArgs e)
        {
            if (neverShown) {
                return;
            }
            if (Popup != null) {
                Popup(this, e); // Event
            }
        }

        /// <summary>
        /// Called from the popup's OnClosed, with the same neverShown gate as OnPopup.
        /// </summary>
        protected virtual void OnClose(EventArgs e)
        {
            if (neverShown) {
                return;
            }
            if (Close != null) {
                Close(this, e); // Event
            }
        }

        /// <summary>
        /// Called from the popup's OnPaint before any default drawing. A handler can set Handled to
        /// skip that drawing, or change PaintParts to limit which parts are drawn.
        /// </summary>
        protected virtual void OnDraw(ToolTipDrawEventArgs e)
        {
            if (Draw != null) {
                Draw(this, e); ; // Event
            }
        }

        /// <summary>
        /// Called only for controls newly added to tools, so each control is subscribed once. If
        /// the handle already exists, the tracking events are attached at once by calling the
        /// HandleCreated handler directly. The first control with a reachable top-level container
        /// fixes kTopLevelControl; when that is a Form, its Deactivate event is hooked to HideAll.
        /// </summary>
        protected void AttachMainEvents(Control control)
        {
            if (!control.IsDisposed) {
                control.HandleCreated += control_HandleCreated;
                control.HandleDestroyed += control_HandleDestroyed;
                control.Disposed += control_Disposed;
                if (control.IsHandleCreated) {
                    control_HandleCreated(control, EventArgs.Empty);
                }

                if (kTopLevelControl == null) {
                    Control topLevelControl = GetTopLevelControl(control);
                    if (topLevelControl != null && topLevelControl != kTopLevelControl) {
                        if (topLevelControl is System.Windows.Forms.Form) {
                            (topLevelControl as System.Windows.Forms.Form).Deactivate += new EventHandler(topLevelControl_Deactivate);
                        }
                        kTopLevelControl = topLevelControl;
                    }
                }                
            }
        }

        /// <summary>
        /// Hooks mouse and focus events on the control and re-points the shared MouseHook to it.
        /// With several registered controls, the hook follows whichever one got its handle last.
        /// Disposed controls are skipped.
        /// </summary>
        protected void AttachTrackingEvents(Control control)
        {
            if (!control.IsDisposed) {
                control.MouseDown += new MouseEventHandler(control_MouseDown);
                control.MouseEnter += new EventHandler(control_MouseEnter);
                control.MouseLeave += new EventHandler(control_MouseLeave);
                control.MouseMove += new MouseEventHandler(control_MouseMove);
                control.Enter += new EventHandler(control_Enter);
                control.Leave += new EventHandler(control_Leave);
                if (mouseHook == null) {
                    mouseHook = new MouseHook(control);
                }
                else {
                    if (mouseHook.Control != control) {
                        mouseHook.Control = control;
                    }
                }                
            }
        }

        /// <summary>
        /// Unhooks the handle events. If a handle exists, it runs the HandleDestroyed handler so
        /// the tracking events are removed too. Nothing is done for a disposed control.
        /// </summary>
        protected void DetachMainEvents(Control control)
        {
            if (!control.IsDisposed) {
                control.HandleCreated -= control_HandleCreated;
                control.HandleDestroyed -= control_HandleDestroyed;
                control.Disposed -= control_Disposed;
                if (control.IsHandleCreated) {
                    control_HandleDestroyed(control, EventArgs.Empty);
                }
            }
        }

        protected void DetachTrackingEvents(Control control)
        {
            if (!control.IsDisposed) {
                // Removing with a new delegate instance works because delegates for the same
                // method and target compare equal.
                control.MouseDown -= new MouseEventHandler(control_MouseDown);
                control.MouseEnter -= new EventHandler(control_MouseEnter);
                control.MouseLeave -= new EventHandler(control_MouseLeave);
                control.MouseMove -= new MouseEventHandler(control_MouseMove);
                control.Enter -= new EventHandler(control_Enter);
                control.Leave -= new EventHandler(control_Leave);
            }
        }

        /// <summary>
        /// Unhooks every registered control but leaves the entries in tools.
        /// </summary>
        protected void DetachAllEvents()
        {
            Control[] controls = new Control[tools.Values.Count];
            tools.Keys.CopyTo(controls, 0);

            foreach (Control control in controls) {
                DetachMainEvents(control);
                DetachTrackingEvents(control);
            }
        }

        /// <summary>
        /// Gets the size required to show a tooltip with desired content
        /// </summary>
        public Size GetToolTipSize()
        {
            // Measures the popup's current text together with its current title and image,
            // applying the fixed-size rule of CalcPreferredSizeCore.
            return kToolTipWindow.CalcPreferredSize(kToolTipWindow.Text);
        }

        /// <summary>
        /// Gets the size required to show the tooltip of the specified control
        /// </summary>
        /// <param name="control"></param>
        public Size GetToolTipSize(Control control)
        {
            if (control == null) {
                throw new ArgumentNullException("control");
            }
            TipInfo info = tools[control] as TipInfo;
            if (info == null) {
                // An unregistered control also throws ArgumentNullException, naming info as the
                // parameter.
                throw new ArgumentNullException("info");
            }
            return kToolTipWindow.CalcPreferredSize(info.Text);
        }

        /// <summary>
        /// Gets the size required to show a tooltip with the specified text
        /// </summary>
        /// <param name="text"></param>
        public Size GetToolTipSize(string text)
        {
            return kToolTipWindow.CalcPreferredSize(text);
        }
        #endregion

        #region Private Implementation

        /// <summary>
        /// On Windows platforms, asks the system for the window under the point and maps it to a
        /// managed Control; the result is null when no Control owns that handle. Elsewhere, it
        /// scans every open, visible form created on this thread and descends through
        /// GetChildAtPoint to the deepest child, skipping invisible and disabled children. A later
        /// form overrides an earlier one. With skipForm, a Form itself is never returned.
        /// </summary>
        private Control GetControlFromPoint(Point point, bool skipForm = true)
        {
            Control ctlAtPoint;

            if (Environment.OSVersion.Platform == PlatformID.Win32NT || Environment.OSVersion.Platform == PlatformID.Win32Windows) {
                ctlAtPoint = Control.FromHandle(NativeMethods.WindowFromPoint(point));
                if (skipForm) {
                    if (ctlAtPoint is Form) {
                        ctlAtPoint = null;
                    }
                }
            }
            else {
                ctlAtPoint = null;
                foreach (Form form in Application.OpenForms) {
                    if (form.IsHandleCreated && form.Visible && !form.InvokeRequired) {
                        Control testingCtl = form.GetChildAtPoint(form.PointToClient(point), GetChildAtPointSkip.Invisible | GetChildAtPointSkip.Disabled);
                        if (testingCtl != null) {
                            ctlAtPoint = testingCtl;
                            while (testingCtl != null) {
                                testingCtl = testingCtl.GetChildAtPoint(testingCtl.PointToClient(point), GetChildAtPointSkip.Invisible | GetChildAtPointSkip.Disabled);
                                if (testingCtl != null) {
                                    ctlAtPoint = testingCtl;
                                }
                            }
                        }
                        else {
                            if (!skipForm) {
                                if (form.ClientRectangle.Contains(form.PointToClient(point))) {
                                    ctlAtPoint = form;
                                }
                            }
                        }
                    }
                }
            }
            return ctlAtPoint;
        }
        /// <summary>
        /// Remove the tooltip assigned to a control
        /// </summary>
        /// <param name="control"></param>
        public void Remove(Control control)
        {
            RemoveToolTip(control);
        }

        /// <summary>
        /// Remove all controls
        /// </summary>
        public void RemoveAll()
        {
            // Snapshots the keys because entries are removed inside the loop, which a live
            // Hashtable enumerator does not allow. StopShowTimer(control) only stops the show
            // timer when it belongs to that control. currentOwner is cleared before HideAll, so
            // HideAll simply hides the popup.
            Control[] controls = new Control[tools.Values.Count];
            tools.Keys.CopyTo(controls, 0);

            foreach (Control control in controls) {
                StopShowTimer(control);
                DetachMainEvents(control);
                DetachTrackingEvents(control);
                tools.Remove(control);
            }
            currentOwner = null;
            HideAll();
        }

        /// <summary>
        /// Used by Remove and by the Disposed handler. Unlike SetToolTipInternal, it unhooks events
        /// whether or not the control was registered.
        /// </summary>
        private void RemoveToolTip(Control control)
        {
            tools.Remove(control);
            DetachMainEvents(control);
            DetachTrackingEvents(control);

            StopShowTimer(control);
            if (currentOwner == control) {
                HideInternal(control, true);
                currentOwner = null;
            }
        }

        /// <summary>
        /// The host is fixed when the timer is created. A running timer is only restarted with the
        /// new interval and keeps its first host until a Stop call disposes it.
        /// </summary>
        private void StartHideTimer(IWin32Window owner, int interval)
        {
            if (kTimerHide == null) {
                kTimerHide = new ToolTipTimer(owner);
                kTimerHide.Tick += TimerHideHandler;
            }
            kTimerHide.Stop();
            kTimerHide.Interval = interval;
            kTimerHide.Start();
        }

        /// <summary>
        /// Disposes the timer and clears the field, so the next StartHideTimer binds a new timer to
        /// its owner.
        /// </summary>
        protected void StopHideTimer()
        {
            ToolTipTimer hideTimer = kTimerHide;
            if (hideTimer != null) {
                hideTimer.Stop();
                hideTimer.Dispose();
                kTimerHide = null;
            }
        }

        /// <summary>
        /// Acts only when the running hide timer belongs to this owner; a timer for another control
        /// is left alone.
        /// </summary>
        protected void StopHideTimer(IWin32Window owner)
        {
            ToolTipTimer timer = kTimerHide;
            if (timer != null && timer.Host == owner) {
                timer.Stop();
                timer.Dispose();
                kTimerHide = null;
            }
        }

        /// <summary>
        /// Follows the same pattern as StartHideTimer: lazy creation with a fixed host, then stop,
        /// set the interval and start.
        /// </summary>
        private void StartShowTimer(IWin32Window owner, int interval)
        {
            if (kTimerShow == null) {
                kTimerShow = new ToolTipTimer(owner);
                kTimerShow.Tick += TimerShowHandler;
            }
            kTimerShow.Stop();
            kTimerShow.Interval = interval;
            kTimerShow.Start();
        }

        protected void StopShowTimer()
        {
            ToolTipTimer showTimer = kTimerShow;
            if (showTimer != null) {
                showTimer.Stop();
                showTimer.Dispose();
                kTimerShow = null;
            }            
        }

        protected void StopShowTimer(IWin32Window owner)
        {
            ToolTipTimer timer = kTimerShow;
            if (timer != null && timer.Host == owner) {
                timer.Stop();
                timer.Dispose();
                kTimerShow = null;
            }
        }

        /// <summary>
        /// While KeepVisibleWhileMouseHover is set and the cursor is over the popup, it returns
        /// with the timer still running, so the check repeats every interval until the cursor
        /// leaves. Otherwise HideInternal hides the host's tip, and its StopHideTimer call already
        /// stops and disposes this timer.
        /// </summary>
        private void TimerHideHandler(object sender, EventArgs e)
        {
            Control owner = ((ToolTipTimer)sender).Host as Control;
            if (kKeepVisibleWhileMouseHover && ContainsMouse(true)) {
                return;
            }
            HideInternal(owner, false);
            ((ToolTipTimer)sender).Stop();
        }

        /// <summary>
        /// Stops at once, so each hover opens at most one tip. It gives up if the cursor has left
        /// the owner or the window under the cursor is not the owner itself. The coordinates
        /// computed here are in the owner's client space; they reach Show as its position argument,
        /// with AutoPopDelay as the duration.
        /// </summary>
        private void TimerShowHandler(object sender, EventArgs e)
        {
            ((ToolTipTimer)sender).Stop();
            Control owner = ((ToolTipTimer)sender).Host as Control;
            Point cursorPos = Control.MousePosition;
            if (!owner.ClientRectangle.Contains(owner.PointToClient(cursorPos)) || GetControlFromPoint(cursorPos) != owner) {
                return;
            }

            int xPos = 0;
            int yPos = 0;
            TipInfo info = tools[owner] as TipInfo;
            Size preferredSize = kToolTipWindow.CalcPreferredSize(info.Text);
            switch (kToolTipDirection) {
                case ToolTipDirection.AboveLeft:
                    xPos = owner.Width - preferredSize.Width;
                    break;
                case ToolTipDirection.AboveRight:
                    xPos = 0;
                    yPos = 0;
                    break;
                case ToolTipDirection.BelowLeft:
                    xPos = owner.Width - preferredSize.Width;
                    yPos = owner.Height;
                    break;
                case ToolTipDirection.BelowRight:
                    xPos = 0;
                    yPos = owner.Height;
                    break;
                case ToolTipDirection.Left:
                    xPos = -preferredSize.Width;
                    yPos = owner.Height / 2;
                    break;
                case ToolTipDirection.Right:
                    xPos = owner.Width;
                    yPos = owner.Height / 2;
                    break;
                case ToolTipDirection.Top:
                    xPos = (owner.Width - preferredSize.Width) / 2;
                    break;
                case ToolTipDirection.Bottom:
                    xPos = (owner.Width - preferredSize.Width) / 2;
                    break;
                // Places the tip under the cursor: the cursor's client position plus half the
                // cursor height plus 2. A cursor at (10, 5) with a 32-pixel cursor gives (10, 23).
                // If the tip's bottom in screen coordinates would exceed the working area height,
                // y becomes 5 minus the tip height, above the cursor.
                default:
                    // Calculate toolTip position
                    Point mousePosition = owner.PointToClient(cursorPos);
                    Rectangle screenBounds = Screen.GetWorkingArea(owner);
                    xPos = mousePosition.X;
                    yPos = mousePosition.Y + Cursor.Current.Size.Height / 2 + 2;

                    Point pos = owner.PointToScreen(new Point(xPos, yPos));
                    if ((pos.Y + preferredSize.Height) > screenBounds.Height) {
                        yPos = mousePosition.Y - preferredSize.Height;
                    }

                    break;
            }

            Show(GetToolTip(owner), owner, xPos, yPos, kToolTipDirection, AutoPopDelay);
        }

        /// <summary>
        /// Directional cases compute an offset from the control's size and the tip's preferred size
        /// and add it to position. With a 100 by 20 control, an 80-pixel-wide tip and position (0,
        /// 0): Right gives (100, 10), Left (-80, 10), Top (10, 0) and BelowLeft (20, 20). Default
        /// returns the position as given, moved up by the tip height when its screen bottom would
        /// exceed the working area height.
        /// </summary>
        private Point CaclToolTipPosition(Control control, string text, Point position, ToolTipDirection direction) {
            Size preferredSize = kToolTipWindow.CalcPreferredSize(text);
            int xPos = 0;
            int yPos = 0;
            switch (direction) {
                case ToolTipDirection.AboveLeft:
                    xPos = control.Width - preferredSize.Width;
                    break;
                case ToolTipDirection.AboveRight:
                    xPos = preferredSize.Width;
                    yPos = 0;
                    break;
                case ToolTipDirection.BelowLeft:
                    xPos = control.Width - preferredSize.Width;
                    yPos = control.Height;
                    break;
                case ToolTipDirection.BelowRight:
                    xPos = preferredSize.Width;
                    yPos = control.Height;
                    break;
                case ToolTipDirection.Left:
                    xPos = -preferredSize.Width;
                    yPos = control.Height / 2;
                    break;
                case ToolTipDirection.Right:
                    xPos = control.Width;
                    yPos = control.Height / 2;
                    break;
                case ToolTipDirection.Top:
                    xPos = (control.Width - preferredSize.Width) / 2;
                    break;
                case ToolTipDirection.Bottom:
                    xPos = (control.Width - preferredSize.Width) / 2;
                    break;
                default:
                    // Calculate toolTip position
                    Point mPos = position;
                    Rectangle screenBounds = Screen.GetWorkingArea(control);
                    xPos = mPos.X;
                    yPos = mPos.Y;

                    Point pos = control.PointToScreen(new Point(xPos, yPos));
                    if ((pos.Y + preferredSize.Height) > screenBounds.Height) {
                        yPos = mPos.Y - preferredSize.Height;
                    }
                    return new Point(xPos, yPos);
            }
            return new Point(xPos + position.X, yPos + position.Y);
        }
        #endregion

        #region Event Handling

        /// <summary>
        /// Focus entering or leaving a control hides its tip through HideInternal. HideInternal
        /// ignores other controls while some control owns the popup.
        /// </summary>
        private void control_Enter(object sender, EventArgs e)
        {
            HideInternal(sender as Control, false);
        }

        private void control_Leave(object sender, EventArgs e)
        {
            HideInternal(sender as Control, false);
        }

        /// <summary>
        /// Tracking events follow the handle's lifetime, so a recreated handle gets them again.
        /// </summary>
        private void control_HandleCreated(object sender, EventArgs e)
        {
            AttachTrackingEvents(sender as Control);
        }

        private void control_HandleDestroyed(object sender, EventArgs e)
        {
            DetachTrackingEvents(sender as Control);
        }

        /// <summary>
        /// A disposed control is dropped from tools and unhooked.
        /// </summary>
        private void control_Disposed(object sender, EventArgs e)
        {
            RemoveToolTip(sender as Control);
        }

        /// <summary>
        /// A click hides the tip at once and cancels a pending show. HideInternal keeps the control
        /// as owner while the cursor is still on it, so further movement inside the control does
        /// not bring the tip back.
        /// </summary>
        private void control_MouseDown(object sender, MouseEventArgs e)
        {
            HideInternal(sender as Control, true);
            StopShowTimer();
        }

        /// <summary>
        /// Only Auto and SemiAbsolute tips react to hover, and only when the control is not already
        /// the owner. With InitialDelay at 0, the tip opens at once at Point.Empty through the
        /// overload that uses 25000 ms; the timed path uses AutoPopDelay instead.
        /// </summary>
        private void control_MouseEnter(object sender, EventArgs e)
        {
            Control ctl = sender as Control;
            TipInfo info = tools[ctl] as TipInfo;

            if (info != null && info.TipType != TipInfo.Type.None && info.TipType != TipInfo.Type.Absolute && currentOwner != ctl) {
                if (kInitialDelay > 0) {
                    StartShowTimer(ctl, kInitialDelay);
                }
                else {
                    Show(GetToolTip(ctl), ctl, Point.Empty);
                }
            }
        }

        /// <summary>
        /// Cancels any pending show. Moving to a spot still inside the control's screen bounds,
        /// such as a child control or an overlapping popup, keeps the tip. Otherwise a visible tip
        /// is hidden, unless KeepVisibleWhileMouseHover is set and the cursor is on the popup.
        /// </summary>
        private void control_MouseLeave(object sender, EventArgs e)
        {
            StopShowTimer();
            Control ctl = sender as Control;
            Rectangle bounds = ctl.RectangleToScreen(new Rectangle(Point.Empty, ctl.Size));
            if (!bounds.Contains(Control.MousePosition)) {
                if (Visible == true && (!KeepVisibleWhileMouseHover || !ContainsMouse(true))) {
                    HideInternal(ctl, false);
                }
            }
        }

        private void control_MouseMove(object sender, MouseEventArgs e)
        {
        }

        /// <summary>
        /// When the captured top-level Form loses activation, every tip is hidden.
        /// </summary>
        private void topLevelControl_Deactivate(object sender, EventArgs e)
        {
            HideAll();
        }

        #endregion

        #region Support classes

        #region NativeMethods

        /// <summary>
        /// Declares the Win32 WindowFromPoint import used by GetControlFromPoint. WindowFromPoint
        /// takes a POINT by value, and POINTSTRUCT has the same layout of two 32-bit integers.
        /// </summary>
        private static class NativeMethods
        {

            public const int WS_EX_NOACTIVATE = 0x08000000;

            private struct POINTSTRUCT
            {
                public int x;
                public int y;
                public POINTSTRUCT(int x, int y)
                {
                    this.x = x;
                    this.y = y;
                }
            }

            [System.Runtime.InteropServices.DllImport("user32.dll", EntryPoint = "WindowFromPoint", ExactSpelling = true, CharSet = System.Runtime.InteropServices.CharSet.Auto)]
            private static extern IntPtr _WindowFromPoint(POINTSTRUCT pt);
            public static IntPtr WindowFromPoint(int x, int y)
            {
                return _WindowFromPoint(new POINTSTRUCT(x, y));
            }
            public static IntPtr WindowFromPoint(Point position)
            {
                return _WindowFromPoint(new POINTSTRUCT(position.X, position.Y));
            }
        }

        #endregion

        #region MouseHook class

        /// <summary>
        /// Subclasses the native handle of one control through NativeWindow, so the popup can feed
        /// it mouse messages. It follows the control's handle: assigned when the handle is created,
        /// released when it is destroyed or disposed.
        /// </summary>
        private class MouseHook : NativeWindow
        {
            const int WM_MOUSELEAVE = 0x02A3;
            const int WM_MOUSEMOVE = 0x0200;
            Control kControl;

            public MouseHook(Control control)
            {
                Control = control;
            }

            public MouseHook() : base()
            {
            }

            public Control Control
            {
                get
                {
                    return kControl;
                }
                set
                {
                    // Switching controls first unhooks the old one and releases its handle.
                    // Removing before adding on the new control keeps a single subscription even
                    // if it was hooked earlier.
                    if (kControl != value)
                    {
                        if (kControl != null)
                        {
                            kControl.HandleCreated -= new EventHandler(OnHandleCreated);
                            kControl.HandleDestroyed -= new EventHandler(OnHandleDestroyed);
                            kControl.Disposed -= new EventHandler(OnHandleDisposed);
                            ReleaseHandle();
                        }
                        kControl = value;
                        if (value != null)
                        {
                            value.HandleCreated -= new EventHandler(OnHandleCreated);
                            value.HandleDestroyed -= new EventHandler(OnHandleDestroyed);
                            value.Disposed -= new EventHandler(OnHandleDisposed);

                            value.HandleCreated += new EventHandler(OnHandleCreated);
                            value.HandleDestroyed += new EventHandler(OnHandleDestroyed);
                            value.Disposed += new EventHandler(OnHandleDisposed);
                            if (value.IsHandleCreated)
                            {
                                AssignHandle(value.Handle);
                            }
                        }
                    }
                }
            }

            internal void OnHandleCreated(object sender, EventArgs e)
            {
                AssignHandle(((Control)sender).Handle);
            }

            /// <summary>
            /// Besides releasing the handle, it drops the control and its handle-creation hook, so
            /// a recreated handle is not picked up here. AttachTrackingEvents reassigns the hook
            /// when control_HandleCreated runs for that control.
            /// </summary>
            internal void OnHandleDestroyed(object sender, EventArgs e)
            {
                kControl.HandleCreated -= new EventHandler(OnHandleCreated);
                kControl.HandleDestroyed -= new EventHandler(OnHandleDestroyed);
                ReleaseHandle();
                kControl = null;
            }

            internal void OnHandleDisposed(object sender, EventArgs e)
            {
                ReleaseHandle();
                kControl = null;
            }

            /// <summary>
            /// Builds a WM_MOUSEMOVE message with client coordinates packed into lParam and passes
            /// it straight to WndProc, which forwards it to the control's window procedure rather
            /// than posting it. It returns early when the control is alive but no handle is
            /// assigned.
            /// </summary>
            internal void SendMouseMove(int x, int y)
            {
                if (kControl != null && !kControl.IsDisposed)
                {
                    if (this.Handle == IntPtr.Zero)
                    {
                        return;
                    }
                }
                Message mouseMoveMessage = new Message() { HWnd = Handle, Msg = WM_MOUSEMOVE, LParam = MAKELPARAM(x, y) };
                WndProc(ref mouseMoveMessage);
            }

            internal void SendMouseMove(Point mousePosition)
            {
                SendMouseMove(mousePosition.X, mousePosition.Y);
            }

            /// <summary>
            /// Converts the current cursor position to the hooked control's client coordinates. The
            /// hook must have a control at this point.
            /// </summary>
            internal void SendMouseMove()
            {
                SendMouseMove(kControl.PointToClient(Control.MousePosition));
            }

            /// <summary>
            /// Packs x into the low word and y into the high word. For (10, 20): 20 &lt;&lt; 16 |
            /// 10 = 1310730. Masking the low word keeps a negative x from spilling into y, so -1
            /// becomes 0xFFFF.
            /// </summary>
            private IntPtr MAKELPARAM(int low, int high)
            {
                return (IntPtr)((high << 16) | (low & 0xffff));
            }
        }
        #endregion

        #region ToolTipTimer

        /// <summary>
        /// A WinForms timer that remembers the window it was started for. The tick handlers cast
        /// Host back to Control to know whose tip to show or hide.
        /// </summary>
        private class ToolTipTimer : System.Windows.Forms.Timer
        {
            private IWin32Window host;

            public ToolTipTimer(IWin32Window owner)
            {
                host = owner;
            }

            public IWin32Window Host
            {
                get
                {
                    return host;
                }
            }
        }
        #endregion

        #region TipInfo

        /// <summary>
        /// Per-control tip data held in tools. Auto tips open on hover. SemiAbsolute tips were
        /// passed to Show on an already registered, non-Absolute control and still open on hover.
        /// Absolute tips were created by Show and never open on hover. None is skipped by hover.
        /// The values are separate bits, but every check compares whole values.
        /// </summary>
        private class TipInfo
        {
            [Flags()]
            public enum Type
            {
                None = 0x00,
                Auto = 0x01,
                Absolute = 0x02,
                SemiAbsolute = 0x04,
            }

            Point position;
            string text;
            Type tipType;

            public TipInfo(string text, Type type)
            {
                this.text = text;
                this.tipType = type;
            }

            public Point Position
            {
                get
                {
                    return position;
                }
                set
                {
                    position = value;
                }
            }

            public string Text
            {
                get
                {
                    return text;
                }
                set
                {
                    text = value;
                }
            }

            public Type TipType
            {
                get
                {
                    return tipType;
                }
                set
                {
                    tipType = value;
                }
            }
        }
        #endregion

        #region UserPopup class

        /// <summary>
        /// The window that displays the tip. AutoClose is off, so closing is driven by the
        /// tooltip's hide paths and the handlers below, and the no-activate style keeps the window
        /// from taking activation. It keeps a built-in ContentLayout for the icon, caption, buttons
        /// and text, measures itself from that content, and fades through two 20 ms timers.
        /// </summary>
        private class UserPopup : ToolStripDropDown
        {
            Image image;
            string title;
            string text;
            bool animateWindow = true;
            Font titleFont;
            Control activeControl;
            ContentLayout contentLayout;
            ContentLayout userContentLayout;
            ContentLayoutItem itemHot;
            VisualStyleRenderer renderer;
            ToolTipCustom userToolTip;
            System.Windows.Forms.Timer fadeInTimer;
            System.Windows.Forms.Timer fadeOutTimer;

            public UserPopup(ToolTipCustom toolTip)
            {
                this.Name = "userPopup";
                this.SetStyle(ControlStyles.UserPaint | ControlStyles.ResizeRedraw | ControlStyles.SupportsTransparentBackColor | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
                this.SetStyle(ControlStyles.Selectable, false);
                this.AutoClose = false;
                this.AutoSize = false;
                this.DefaultDropDownDirection = ToolStripDropDownDirection.Default;
                this.TabStop = false;
                this.Padding = Padding.Empty;

                // The layout is built for a 200 by 200 area and refitted to the real size in
                // OnSizeChanged. The content column starts at 25, after a 5-pixel margin and a
                // 20-pixel icon column, and is 200 - 25 - 5 = 170 wide. The caption cell gives up
                // 2 * 17 = 34 of that width to the two button slots, leaving 136. The icon, button
                // and caption rows start hidden.
                int w = 200;
                int h = 200;

                contentLayout = new ContentLayout(w, h);
                contentLayout.Items.AddRange(new ContentLayoutItem[] {
                    new ContentLayoutItem("Main", DockStyle.Fill, 0, 0, w, h, new ContentLayoutItem[] {
                        new ContentLayoutItem("IconHeader", DockStyle.Left, 5, 4, 20, h - 8, new ContentLayoutItem[] {
                            new ContentLayoutItem("Icon", AnchorStyles.Left | AnchorStyles.Top, 0, 0, 16, 16)
                        }) { Visible = false },
                        new ContentLayoutItem("Content", DockStyle.Fill, 25, 4, w - (5 + 20) - 5, h - 8, new ContentLayoutItem[] {
                            new ContentLayoutItem("CaptionHeader", DockStyle.Top, 0, 0, w - (5 + 20) - 5, 16, new ContentLayoutItem[] {
                                new ContentLayoutItem("CaptionDock", DockStyle.Fill, 0, 0, w - (5 + 20) - 5 - (17 * 2), 16, new ContentLayoutItem[] {
                                    new ContentLayoutItem("Caption", DockStyle.Top, 0, 0, w - (5 + 20) - 5 - (17 * 2), 16)
                                }),
                                new ContentLayoutItem("Button1Dock", DockStyle.Right, w - 5 - 20 - 5 - 17, 0, 17, 16, new ContentLayoutItem[] {
                                    new ContentLayoutItem("CloseButton", ContentLayoutItemType.Button, AnchorStyles.Top | AnchorStyles.Right, 0, 0, 17, 16)
                                }) { Visible = false },
                                new ContentLayoutItem("Button2Dock", DockStyle.Right, w - 5 - 20 - 5 - (17 * 2), 0, 17, 16, new ContentLayoutItem[] {
                                    new ContentLayoutItem("WrenchButton", ContentLayoutItemType.Button, AnchorStyles.Top | AnchorStyles.Right, 0, 0, 17, 16)
                                }) { Visible = false },
                            }) { Visible = false },
                            new ContentLayoutItem("Text", DockStyle.Fill, 0, 16, w - (5 + 20) - 5, h - 8 - 16)
                        })
                    }) { Padding = new Padding(6, 2, 6, 3) }
                });

                this.userToolTip = toolTip;

                // With visual styles, the font and text colour come from the tooltip theme part;
                // without them, the system info text colour is used. Both paths use the system
                // info background.
                if (VisualStyleRenderer.IsSupported)
                {
                    if (this.renderer == null)
                        this.renderer = new VisualStyleRenderer(VisualStyleElement.ToolTip.Standard.Normal);
                    else
                        this.renderer.SetParameters(VisualStyleElement.ToolTip.Standard.Normal);
                    this.BackColor = System.Drawing.SystemColors.Info;
                    using (Graphics myGraphic = this.CreateGraphics())
                    {
                        this.Font = renderer.GetFont(myGraphic, FontProperty.GlyphFont);
                    }
                    this.ForeColor = renderer.GetColor(ColorProperty.TextColor);
                }
                else
                {
                    this.BackColor = System.Drawing.SystemColors.Info;
                    this.ForeColor = System.Drawing.SystemColors.InfoText;
                }
                // When fading, opacity starts at 0 so OnVisibleChanged can fade the popup in. This
                // reads the tooltip's kUseFading, which must already be set.
                this.Opacity = toolTip.kUseFading == false ? 1.0 : 0.0;
                // Each tick moves opacity by 0.1, so a full fade takes about ten ticks, roughly
                // 200 ms.
                fadeInTimer = new System.Windows.Forms.Timer() { Interval = 20 };
                fadeInTimer.Tick += new EventHandler(fadeInTimer_Tick);
                fadeOutTimer = new System.Windows.Forms.Timer() { Interval = 20 };
                fadeOutTimer.Tick += new EventHandler(fadeOutTimer_Tick);
            }

            public ContentLayout ContentLayout
            {
                get
                {
                    return this.contentLayout;
                }
            }

            public virtual Image Image
            {
                get
                {
                    return this.image;
                }
                set
                {
                    this.image = value;
                    // Find returns the matching items. The first IconHeader is shown only when an
                    // image is set.
                    contentLayout.Find("IconHeader")[0].Visible = value != null;
                }
            }

            public override string Text
            {
                get
                {
                    return this.text;
                }
                set
                {
                    // base.Text is kept in step only when the value changes.
                    if (text != value)
                    {
                        this.text = value;
                        base.Text = value;
                    }
                }
            }

            public virtual string Title
            {
                get
                {
                    return this.title;
                }
                set
                {
                    this.title = value;
                    // A null title hides the caption row here. OnOpening later recomputes that row
                    // from whether the title is empty and whether any button is shown.
                    contentLayout.Find("CaptionHeader")[0].Visible = value != null;
                }
            }

            [Browsable(false)]
            public Font TitleFont
            {
                get
                {
                    // Built lazily as a bold copy of Font. When Font is already bold, the same
                    // object is shared, and OnFontChanged then does not dispose it.
                    if (this.titleFont == null)
                    {
                        if ((this.Font.Style & FontStyle.Bold) == FontStyle.Regular)
                        {
                            this.titleFont = new Font(this.Font, this.Font.Style | FontStyle.Bold);
                        }
                        else
                        {
                            this.titleFont = this.Font;
                        }
                    }
                    return titleFont;
                }
            }

            [DefaultValue(null)]
            public ContentLayout UserContentLayout
            {
                get
                {
                    if (userContentLayout == null)
                    {
                        userContentLayout = new ContentLayout();
                    }
                    return this.userContentLayout;
                }
                set
                {
                    this.userContentLayout = value;
                }
            }

            protected override bool DefaultShowItemToolTips
            {
                get
                {
                    return false;
                }
            }

            protected override System.Windows.Forms.CreateParams CreateParams
            {
                get
                {
                    System.Windows.Forms.CreateParams ctrlParams = base.CreateParams;
                    ctrlParams.ExStyle = ctrlParams.ExStyle | 134217728;    // NativeMethods.WS_EX_NOACTIVATE
                    return ctrlParams;
                }
            }


            protected override void OnClick(EventArgs e)
            {
                base.OnClick(e);
            }

            /// <summary>
            /// Clears the hot item, unhooks the active-control handlers added in OnOpened, then
            /// raises the tooltip's Close event.
            /// </summary>
            protected override void OnClosed(ToolStripDropDownClosedEventArgs e)
            {
                base.OnClosed(e);
                if (itemHot != null)
                {
                    itemHot.State = ContentLayoutItemState.None;
                    itemHot = null;
                }
                if (this.activeControl != null)
                {
                    if (!activeControl.IsDisposed)
                    {
                        activeControl.PreviewKeyDown -= new PreviewKeyDownEventHandler(activeControl_Leave);
                        activeControl.Leave -= new EventHandler(activeControl_Leave);
                    }
                    activeControl = null;
                }
                userToolTip.OnClose(EventArgs.Empty);
            }

            protected override void OnClosing(ToolStripDropDownClosingEventArgs e)
            {
                // A close cancelled for an application focus change is let through. When animation
                // and system menu fading are on and the popup is not yet transparent, the close is
                // cancelled and the fade-out timer started. That timer calls Hide once opacity
                // reaches 0, and this handler then lets the close proceed because Opacity is 0.
                if (e.Cancel && e.CloseReason == ToolStripDropDownCloseReason.AppFocusChange)
                {
                    e.Cancel = false;
                }
                if (!e.Cancel && animateWindow && SystemInformation.IsMenuAnimationEnabled && SystemInformation.IsMenuFadeEnabled && this.Opacity > 0.0)
                {
                    e.Cancel = true;
                    if (!fadeOutTimer.Enabled)
                    {
                        fadeInTimer.Stop();
                        fadeOutTimer.Start();
                    }
                }
                base.OnClosing(e);
            }

            protected override void OnFontChanged(EventArgs e)
            {
                // Drops the cached bold title font so it is rebuilt from the new Font, disposing
                // it only when it is a separate object.
                if (titleFont != null)
                {
                    if ((object)titleFont != (object)this.Font)
                    {
                        titleFont.Dispose();
                    }
                    titleFont = null;
                }
                base.OnFontChanged(e);
            }

            protected override void OnPaint(PaintEventArgs e)
            {
                // Nothing is painted for an empty clip region.
                if (e.ClipRectangle.IsEmpty || e.ClipRectangle.Width <= 0 || e.ClipRectangle.Height <= 0)
                {
                    return;
                }

                ContentLayoutItem item;
                ContentLayoutItem iconItem = contentLayout.Find("Icon")[0];
                ContentLayoutItem textItem = contentLayout.Find("Text")[0];
                ContentLayoutItem captionItem = contentLayout.Find("Caption")[0];

                // Each content rectangle is empty unless its part exists, and PaintParts includes
                // the image, text or title bit only for parts that exist.
                ToolTipDrawEventArgs drawEventArgs = new ToolTipDrawEventArgs(e.Graphics, e.ClipRectangle, this.userToolTip, userToolTip.currentOwner, this.ClientRectangle,
                    image != null && iconItem != null ? iconItem.GetBounds() : Rectangle.Empty,
                    !string.IsNullOrEmpty(text) && textItem != null ? textItem.GetBounds() : Rectangle.Empty, text, this.BackColor, this.ForeColor, this.Font,
                    !string.IsNullOrEmpty(title) && captionItem != null ? captionItem.GetBounds() : Rectangle.Empty,
                    TitleFont, ToolTipPaintParts.Border | ToolTipPaintParts.Background |
                        (image != null ? ToolTipPaintParts.ContentImage : ToolTipPaintParts.None) |
                        (!string.IsNullOrEmpty(text) ? ToolTipPaintParts.ContentText : ToolTipPaintParts.None) |
                        (!string.IsNullOrEmpty(title) ? ToolTipPaintParts.ContentTitle : ToolTipPaintParts.None));
                userToolTip.OnDraw(drawEventArgs);

                // Default drawing runs only when no Draw handler set Handled, in the order
                // background, border, title, image, text. With visual styles, the themed
                // background already includes the border, so the Border bit is cleared before the
                // border step.
                if (!drawEventArgs.Handled)
                {
                    if (drawEventArgs.PaintParts != ToolTipPaintParts.None)
                    {
                        if ((drawEventArgs.PaintParts & ToolTipPaintParts.Background) != ToolTipPaintParts.None)
                        {
                            if (VisualStyleRenderer.IsSupported)
                            {
                                drawEventArgs.DrawBackground(true);
                                drawEventArgs.PaintParts &= ~ToolTipPaintParts.Border;
                            }
                            else
                            {
                                drawEventArgs.DrawBackground(false);
                            }
                        }

                        if ((drawEventArgs.PaintParts & ToolTipPaintParts.Border) != ToolTipPaintParts.None)
                        {
                            drawEventArgs.DrawBorder(true);
                        }

                        if ((drawEventArgs.PaintParts & ToolTipPaintParts.ContentTitle) != ToolTipPaintParts.None)
                        {
                            if (!string.IsNullOrEmpty(title))
                            {
                                drawEventArgs.DrawTitle();
                            }
                        }

                        if ((drawEventArgs.PaintParts & ToolTipPaintParts.ContentImage) != ToolTipPaintParts.None)
                        {
                            if (image != null)
                            {
                                drawEventArgs.DrawImage();
                            }
                        }

                        if ((drawEventArgs.PaintParts & ToolTipPaintParts.ContentText) != ToolTipPaintParts.None)
                        {
                            if (!string.IsNullOrEmpty(text))
                            {
                                drawEventArgs.DrawText();
                            }
                        }
                    }
                }

                // The button slots are painted after the content, whether or not a handler set
                // Handled. A slot is painted only when its dock, made visible in OnOpening, is
                // visible, and it uses the hot state while the mouse is over it.
                item = contentLayout.Find("CloseButton")[0];
                if (item != null && item.Parent.Visible)
                {
                    if (item.State == ContentLayoutItemState.HotLight)
                    {
                        if (this.renderer == null)
                            this.renderer = new VisualStyleRenderer(VisualStyleElement.ToolTip.Close.Hot);
                        else
                            this.renderer.SetParameters(VisualStyleElement.ToolTip.Close.Hot);
                    }
                    else
                    {
                        if (this.renderer == null)
                            this.renderer = new VisualStyleRenderer(VisualStyleElement.ToolTip.Close.Normal);
                        else
                            this.renderer.SetParameters(VisualStyleElement.ToolTip.Close.Normal);
                    }
                    renderer.DrawBackground(e.Graphics, item.GetBounds());
                }

                item = contentLayout.Find("WrenchButton")[0];
                if (item != null && item.Parent.Visible)
                {
                    if (item.State == ContentLayoutItemState.HotLight)
                    {
                        if (this.renderer == null)
                            this.renderer = new VisualStyleRenderer("ToolTip", 7, 2);
                        else
                            this.renderer.SetParameters("ToolTip", 7, 2);
                    }
                    else
                    {
                        if (this.renderer == null)
                            this.renderer = new VisualStyleRenderer("ToolTip", 7, 1);
                        else
                            this.renderer.SetParameters("ToolTip", 7, 1);
                    }
                    renderer.DrawBackground(e.Graphics, item.GetBounds());
                }
            }

            protected override void OnOpening(CancelEventArgs e)
            {
                // Non-empty text clears any cancellation; empty text leaves Cancel as it came in.
                if (!string.IsNullOrEmpty(this.Text))
                {
                    e.Cancel = false;
                }

                // The icon, caption and button rows have their visibility recomputed from the
                // current content, and both layouts are updated before base.OnOpening runs.
                contentLayout.Items["Main"].Items["IconHeader"].Visible = image != null;
                contentLayout.Items["Main"].Items["Content"].Items["CaptionHeader"].Items["CaptionDock"].Visible = !string.IsNullOrEmpty(title);
                contentLayout.Items["Main"].Items["Content"].Items["CaptionHeader"].Items["Button1Dock"].Visible = userToolTip.kShowCloseButton;
                contentLayout.Items["Main"].Items["Content"].Items["CaptionHeader"].Items["Button2Dock"].Visible = userToolTip.kShowOptionButton;
                contentLayout.Items["Main"].Items["Content"].Items["CaptionHeader"].Visible = !string.IsNullOrEmpty(title) || userToolTip.kShowCloseButton || userToolTip.kShowOptionButton;
                contentLayout.UpdateLayout();

                if (userContentLayout != null)
                {
                    userContentLayout.UpdateLayout();
                }
                base.OnOpening(e);

                // Opening during a fade-out stops the fade and shows the popup fully opaque.
                // Otherwise the popup is made opaque at once when animation or fading is off, and
                // is left transparent for OnVisibleChanged to fade in.
                if (this.fadeOutTimer.Enabled)
                {
                    fadeOutTimer.Stop();
                    Opacity = 1.0;
                }
                else
                {
                    if (!e.Cancel && (!animateWindow || !userToolTip.UseFading))
                    {
                        Opacity = 1.0;
                    }
                }
            }

            protected override void OnOpened(EventArgs e)
            {
                base.OnOpened(e);
                // The top-level container's active control is hooked, so any key press or loss of
                // focus there hides the popup. Removing the handlers first keeps one subscription
                // across repeated openings.
                if (!AutoClose && userToolTip.kTopLevelControl != null && userToolTip.kTopLevelControl is IContainerControl)
                {
                    activeControl = (userToolTip.kTopLevelControl as IContainerControl).ActiveControl;
                    if (activeControl != null)
                    {
                        activeControl.PreviewKeyDown -= new PreviewKeyDownEventHandler(activeControl_Leave);
                        activeControl.Leave -= new EventHandler(activeControl_Leave);

                        activeControl.PreviewKeyDown += new PreviewKeyDownEventHandler(activeControl_Leave);
                        activeControl.Leave += new EventHandler(activeControl_Leave);
                    }
                }
                userToolTip.OnPopup(EventArgs.Empty);
            }

            protected override void OnSizeChanged(EventArgs e)
            {
                // On Windows NT 6 or later with visual styles, the window is clipped to a rounded
                // rectangle built by GraphicsPathUtils; sizes of 2 pixels or less are skipped.
                // Both layouts are then fitted to the new size.
                if (VisualStyleRenderer.IsSupported && Environment.OSVersion.Platform == PlatformID.Win32NT && Environment.OSVersion.Version.Major >= 6)
                {
                    Rectangle bounds = new Rectangle(Point.Empty, this.Size);
                    if (bounds.Width > 2 && bounds.Height > 2)
                    {
                        this.Region = new Region(SeldaZa.Drawing.GraphicsPathUtils.TrickyRoundedRectangle.Create(bounds, 1, false));
                    }
                }
                base.OnSizeChanged(e);
                contentLayout.UpdateLayout(this.Size);
                if (userContentLayout != null)
                {
                    userContentLayout.UpdateLayout(this.Size);
                }
            }

            protected override void OnVisibleChanged(EventArgs e)
            {

                base.OnVisibleChanged(e);

                // Becoming visible while still partly transparent starts the fade-in and stops any
                // fade-out, provided animation and system menu fading are on.
                if (animateWindow && Visible && Opacity < 1.0 && SystemInformation.IsMenuAnimationEnabled && SystemInformation.IsMenuFadeEnabled)
                {
                    fadeOutTimer.Stop();
                    fadeInTimer.Start();
                }

            }

            protected override void OnMouseLeave(EventArgs e)
            {
                base.OnMouseLeave(e);

                // When the cursor leaves the popup and is not over the owner's screen bounds
                // either, the tip is hidden and the hot item cleared.
                Control ctl = userToolTip.currentOwner;
                if (ctl != null)
                {
                    Rectangle bounds = ctl.RectangleToScreen(new Rectangle(Point.Empty, ctl.Size));
                    if (!bounds.Contains(Control.MousePosition))
                    {
                        userToolTip.HideInternal(ctl, false);
                        if (itemHot != null)
                        {
                            itemHot.State = ContentLayoutItemState.None;
                        }
                        itemHot = null;
                    }
                }
            }

            protected override void OnMouseMove(MouseEventArgs e)
            {
                base.OnMouseMove(e);

                // Moves made with the left button held are ignored.
                if ((e.Button & MouseButtons.Left) != MouseButtons.None)
                {
                    return;
                }

                // Without KeepVisibleWhileMouseHover, the move is forwarded to the hooked control
                // as a synthetic WM_MOUSEMOVE.
                if (!userToolTip.kKeepVisibleWhileMouseHover)
                {
                    userToolTip.mouseHook.SendMouseMove();
                }

                Control ctl = userToolTip.currentOwner;

                if (ctl != null)
                {
                    Rectangle bounds = ctl.RectangleToScreen(new Rectangle(Point.Empty, ctl.Size));
                    // Without KeepVisibleWhileMouseHover, the tip hides as soon as the cursor
                    // moves over any part of the popup that lies outside the owner's bounds.
                    if (!bounds.Contains(Control.MousePosition))
                    {
                        if (!userToolTip.kKeepVisibleWhileMouseHover || !userToolTip.ContainsMouse(true))
                        {
                            userToolTip.HideInternal(ctl, false);
                            if (itemHot != null)
                            {
                                itemHot.State = ContentLayoutItemState.None;
                            }
                            itemHot = null;
                            return;
                        }
                    }
                }
                ContentLayoutItem item = null;
                if (userToolTip.kUseUserContentLayout)
                {
                    if (userContentLayout != null)
                    {
                        item = userContentLayout.HitTest(e.Location);
                    }
                    // A hit in the built-in layout wins over a hit in the user layout.
                    item = contentLayout.HitTest(e.Location) ?? item;
                }
                else
                {
                    item = contentLayout.HitTest(e.Location);
                }
                Rectangle r;
                // Moving onto a new item makes it the hot item and repaints it, and the old item
                // loses its hot state. Moving off all items clears the hot item, repainting it
                // when it is a button.
                if (item != null && item != itemHot)
                {
                    if (itemHot != null)
                    {
                        itemHot.State = ContentLayoutItemState.None;
                        if (item.Type == ContentLayoutItemType.Button)
                        {
                            this.Invalidate(itemHot.GetBounds());
                        }
                        itemHot = null;
                    }
                    itemHot = item;
                    itemHot.State = ContentLayoutItemState.HotLight;
                    r = item.GetBounds();
                    this.Invalidate(r);
                    string toolTip = item.ToolTipText;
                    return;
                }
                if (item == null)
                {
                    if (itemHot != null)
                    {
                        itemHot.State = ContentLayoutItemState.None;
                        r = itemHot.GetBounds();
                        if (itemHot.Type == ContentLayoutItemType.Button)
                        {
                            this.Invalidate(r);
                        }
                    }
                    itemHot = null;
                }
            }

            protected override void OnMouseDown(MouseEventArgs mea)
            {
                base.OnMouseDown(mea);
                // Capture keeps mouse messages coming to the popup while the button is held. With
                // a close button shown, only a click on that button hides the tip; otherwise any
                // click hides it at once.
                this.Capture = true;
                if (userToolTip.kShowCloseButton)
                {
                    ContentLayoutItem item = contentLayout.HitTest(mea.Location);
                    if (item == null || item.Name != "CloseButton")
                    {
                        return;
                    }
                }
                Control ctl = userToolTip.currentOwner;
                userToolTip.HideInternal(ctl, true);
            }

            protected override void OnMouseUp(MouseEventArgs mea)
            {
                base.OnMouseUp(mea);
                // With a close button shown and an item hot, the hot item is reset. The item now
                // under the cursor, found the same way as in OnMouseMove, becomes hot.
                if (userToolTip.kShowCloseButton && itemHot != null && (itemHot.State & ContentLayoutItemState.HotLight) != ContentLayoutItemState.None)
                {
                    if (itemHot != null)
                    {
                        itemHot.State = ContentLayoutItemState.None;
                        this.Invalidate(itemHot.GetBounds());
                    }
                    ContentLayoutItem item;
                    if (userToolTip.kUseUserContentLayout)
                    {
                        item = null;
                        if (userContentLayout != null)
                        {
                            item = userContentLayout.HitTest(mea.Location);
                        }
                        item = contentLayout.HitTest(mea.Location) ?? item;
                    }
                    else
                    {
                        item = contentLayout.HitTest(mea.Location);
                    }
                    if (item != null)
                    {
                        item.State = ContentLayoutItemState.HotLight;
                        this.Invalidate(item.GetBounds());
                    }
                    itemHot = item;
                }
            }


            #region System events

            private void activeControl_Leave(object sender, EventArgs e)
            {
                // Hooked in OnOpened to both PreviewKeyDown and Leave; either event hides the
                // popup.
                this.Hide();
            }

            private void fadeInTimer_Tick(object sender, EventArgs e)
            {
                // Raises opacity by 0.1, capped at 1, and stops the timer once opacity is full.
                double opacity = Opacity;
                opacity += 0.1;
                Opacity = Math.Min(1.0, opacity);
                if (opacity >= 1.0)
                {
                    (sender as System.Windows.Forms.Timer).Stop();
                }
            }

            private void fadeOutTimer_Tick(object sender, EventArgs e)
            {
                // Lowers opacity by 0.1, down to 0. At 0 the timer stops and Hide runs, which
                // OnClosing now lets through because opacity is 0.
                double opacity = Opacity;
                opacity -= 0.1;
                Opacity = Math.Max(0.0, opacity);

                if (opacity <= 0.0)
                {
                    (sender as System.Windows.Forms.Timer).Stop();
                    this.Hide();
                }

            }

            protected override void Dispose(bool disposing)
            {
                // Releases the fade timers, the theme renderer, the active-control hooks and the
                // bold title font once; base.Dispose runs on every call.
                if (!IsDisposed)
                {
                    if (disposing)
                    {
                        fadeInTimer.Stop();
                        fadeInTimer.Dispose();
                        fadeInTimer = null;
                        fadeOutTimer.Stop();
                        fadeOutTimer.Dispose();
                        fadeOutTimer = null;
                        renderer = null;
                        userToolTip = null;
                        if (activeControl != null)
                        {
                            if (!activeControl.IsDisposed)
                            {
                                activeControl.PreviewKeyDown -= new PreviewKeyDownEventHandler(activeControl_Leave);
                                activeControl.Leave -= new EventHandler(activeControl_Leave);
                            }
                            activeControl = null;
                        }
                        image = null;
                        contentLayout = null;
                        itemHot = null;

                        if (titleFont != null)
                        {
                            titleFont.Dispose();
                            titleFont = null;
                        }
                    }
                }

                base.Dispose(disposing);
            }

            protected override bool ProcessDialogKey(Keys keyData)
            {
                // F4 with any modifiers closes a visible popup and is always consumed. Other keys
                // go to the base handling.
                if ((keyData & Keys.KeyCode) == Keys.F4)
                {
                    if (Visible)
                    {
                        Close();
                    }
                    return true;
                }
                else
                {
                    return base.ProcessDialogKey(keyData);
                }
            }

            public override Size GetPreferredSize(Size proposedSize)
            {
                // The constructor sets AutoSize to false, so this computed size is used only if
                // AutoSize is turned on later.
                if (this.AutoSize)
                {
                    return CalcPreferredSize();
                }
                return base.GetPreferredSize(proposedSize);
            }

            protected override void SetBoundsCore(int x, int y, int width, int height, BoundsSpecified specified)
            {
                // The requested width and height are always replaced by the computed size, so
                // every resize, including one from the tooltip's Size setter, ends at
                // CalcPreferredSize. That is the fixed Size while the tooltip's AutoSize is off,
                // and the measured content otherwise.
                Size size = CalcPreferredSize();
                width = size.Width;
                height = size.Height;
                base.SetBoundsCore(x, y, width, height, specified);
            }

            /// <summary>
            /// Displays the menu under the specified control at the specified location and with the specified direction.
            /// </summary>
            public void Show(Control control, int x, int y, ToolStripDropDownDirection direction)
            {
                this.Show(control, new Point(x, y), direction);
            }

            #endregion
            #region Internal interface

            private Size ApplySizeConstraints(Size preferredSize)
            {
                Size minimumSize = this.MinimumSize;
                if (!minimumSize.IsEmpty)
                {
                    if ((minimumSize.Width > 0) && (minimumSize.Width < preferredSize.Width))
                    {
                        preferredSize.Width = minimumSize.Width;
                    }
                    if ((minimumSize.Height > 0) && (minimumSize.Height < preferredSize.Height))
                    {
                        preferredSize.Height = minimumSize.Height;
                    }
                }
                // Positive MaximumSize dimensions cap the result; a zero dimension sets no limit.
                minimumSize = this.MaximumSize;
                if (!minimumSize.IsEmpty)
                {
                    if ((minimumSize.Width > 0) && (preferredSize.Width > minimumSize.Width))
                    {
                        preferredSize.Width = minimumSize.Width;
                    }
                    if ((minimumSize.Height > 0) && (preferredSize.Height > minimumSize.Height))
                    {
                        preferredSize.Height = minimumSize.Height;
                    }
                }
                return preferredSize;
            }

            protected Size CalcPreferredSize()
            {
                return CalcPreferredSizeCore(this.Text);
            }

            internal Size CalcPreferredSize(string text)
            {
                return CalcPreferredSizeCore(text);
            }

            private Size CalcPreferredSizeCore(string text)
            {
                // A non-empty fixed Size wins while the tooltip's AutoSize is off.
                if (!userToolTip.kAutoSize && userToolTip.kSize != Size.Empty)
                {
                    return userToolTip.kSize;
                }

                // Starts from the Main item's padding, 12 wide and 5 high. The width grows by the
                // wider of the title and the text, each measured plus 1. The height grows by 16
                // for an image or title row and by the text height. With no image, a 60 by 15
                // title and 100 by 30 text, this gives a width of 12 + 101 = 113 and a height of 5
                // + 16 + 30 = 51, before constraints. With both an image and a title, the title
                // shares the image's 16 pixels.
                Padding padding = contentLayout.Items["Main"].Padding;
                Size titleSize = Size.Empty;
                int contentWidth = padding.Horizontal;
                int contentHeight = padding.Vertical;

                if (image != null)
                {
                    contentWidth += 20;
                    contentHeight += 16;
                }

                // A Graphics is created only when something needs measuring, and it is disposed in
                // finally.
                Graphics graphics = null;
                try
                {
                    if (!string.IsNullOrEmpty(title))
                    {
                        graphics = this.CreateGraphics();
                        titleSize = System.Windows.Forms.TextRenderer.MeasureText(graphics, title, TitleFont, Size.Empty, TextFormatFlags.NoPadding);
                        titleSize.Width += 1;   // Margin between character and drop shadow

                        if (image == null)
                        {
                            contentHeight += 16;
                        }
                    }
                    if (!string.IsNullOrEmpty(text))
                    {
                        if (graphics == null)
                        {
                            graphics = this.CreateGraphics();
                        }
                        Size textSize = System.Windows.Forms.TextRenderer.MeasureText(graphics, text, this.Font, Size.Empty, TextFormatFlags.NoPadding);

                        if (textSize.Width + 1 > titleSize.Width)
                        {
                            titleSize.Width = textSize.Width + 1;
                        }

                        contentHeight += textSize.Height;
                    }
                }
                finally
                {
                    if (graphics != null)
                    {
                        graphics.Dispose();
                    }
                }

                contentWidth += titleSize.Width;    // Width text and title
                return ApplySizeConstraints(new Size(contentWidth, contentHeight));
            }

            /// <summary>
            /// Gates every fade: OnClosing, OnOpening and OnVisibleChanged all check it.
            /// </summary>
            public void EnableAnimation(bool enabled)
            {
                animateWindow = enabled;
            }

            public bool IsAnimationEnabled()
            {
                return animateWindow;
            }
            #endregion
        }
        #endregion
        #endregion
    }
}
