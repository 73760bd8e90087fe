using System;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Security;
using System.Windows.Forms;
using SeldaZa.Utils;

namespace SeldaZa.Windows.Forms
{
    /// <summary>
    /// Native Vista/2008/7 TaskDialog
    /// </summary>
    public class TaskDialog
    {
        /// <summary>
        /// HRESULT values the native call can report; the matching is done against SuccessResult,
        /// not this type.
        /// </summary>
        internal enum CommonSuccessResult : uint
        {
            Ok = 0x00000000,
            AbortError = 0x80004004,
            AccessDeniedError = 0x80070005,
            FailError = 0x80004005,
            HandleError = 0x80070006,
            InvalidArgsError = 0x80070057,
            NoInterfaceError = 0x80004002,
            NotImplementedError = 0x80004001,
            OutOfMemoryError = 0x8007000E,
            PointerError = 0x80004003,
            UnexpectedError = 0x8000FFFF
        }

        /// <summary>
        /// Return codes ShowDialog maps to exceptions: InvalidArgs to ArgumentException,
        /// OutOfMemory to OutOfMemoryException, Fail to InvalidOperationException. Any other
        /// nonzero code falls through and returns TaskDialogResult.None.
        /// </summary>
        internal enum SuccessResult : uint
        {
            Ok = 0x0,
            OutOfMemoryError = 0x8007000E,
            InvalidArgsError = 0x80070057,
            FailError = 0x80004005,
            InvalidCursorError = 0x800704FE
        }

        internal static class NativeMethods
        {
            #region Delegates
            /// <summary>
            /// Signature of the per-dialog notification callback; pfCallback is never assigned
            /// here, so the dialog runs without one.
            /// </summary>
            internal delegate int TaskDialogCallback(IntPtr hwnd, uint message, IntPtr wparam, IntPtr lparam, IntPtr referenceData);
            #endregion

            /// <summary>
            /// Blocks until the dialog closes. The three out values are only meaningful when the
            /// result is Ok.
            /// </summary>
            [DllImport("Comctl32.dll", SetLastError = true)]
            internal static extern SuccessResult TaskDialogIndirect(
           [In] TaskDialogConfiguration taskConfig,
           out int button,
           out int radioButton,
           [MarshalAs(UnmanagedType.Bool)] out bool verificationFlagChecked);

            /// <summary>
            /// Pack = 4 and sequential layout make this match the native button record, since
            /// ButtonsToPtr copies these back to back into unmanaged memory.
            /// </summary>
            [StructLayout(LayoutKind.Sequential, Pack = 4, CharSet = CharSet.Auto)]
            public struct TaskDialogButton
            {
                public int nButtonID;
                [MarshalAs(UnmanagedType.LPWStr)]
                public string pszButtonText;

                public TaskDialogButton(int buttonId, string text)
                {
                    nButtonID = buttonId;
                    pszButtonText = text;
                }
            }

            /// <summary>
            /// Field order must match the native configuration struct exactly; cbSize is filled
            /// from Marshal.SizeOf of this type, so adding, removing or reordering fields changes
            /// what the native side reads.
            /// </summary>
            [StructLayout(LayoutKind.Sequential, Pack = 4, CharSet = CharSet.Auto)]
            public struct TaskDialogConfiguration
            {
                public uint cbSize;
                public IntPtr hwndParent;
                public IntPtr hInstance;
                public TaskDialogOptions dwFlags;
                public TaskDialogCommonButtons dwCommonButtons;
                [MarshalAs(UnmanagedType.LPWStr)]
                public string pszWindowTitle;
                public TaskDialogIconUnion mainIcon;
                [MarshalAs(UnmanagedType.LPWStr)]
                public string pszMainInstruction;
                [MarshalAs(UnmanagedType.LPWStr)]
                public string pszContent;
                public uint cButtons;
                /// <summary>
                /// Points at memory from ButtonsToPtr; its length must equal cButtons.
                /// </summary>
                public IntPtr pButtons;  // ptr to TaskDialogButton
                public int nDefaultButton;
                public uint cRadioButtons;
                /// <summary>
                /// Same rule as pButtons, paired with cRadioButtons.
                /// </summary>
                public IntPtr pRadioButtons; // ptr to TaskDialogButton
                public int nDefaultRadioButton;
                [MarshalAs(UnmanagedType.LPWStr)]
                public string pszVerificationText;
                [MarshalAs(UnmanagedType.LPWStr)]
                public string pszExpandedInformation;
                [MarshalAs(UnmanagedType.LPWStr)]
                public string pszExpandedControlText;
                [MarshalAs(UnmanagedType.LPWStr)]
                public string pszCollapsedControlText;
                public TaskDialogIconUnion footerIcon;
                [MarshalAs(UnmanagedType.LPWStr)]
                public string pszFooter;
                public TaskDialogCallback pfCallback;
                public IntPtr lpCallbackData;
                public uint cxWidth;
            }

            /// <summary>
            /// Icon handle or resource id overlaid on a pointer-sized field, so the union has
            /// pointer width on both 32-bit and 64-bit processes while only the low 32 bits are
            /// written.
            /// </summary>
            [StructLayout(LayoutKind.Explicit, CharSet = CharSet.Auto)]
            public struct TaskDialogIconUnion
            {
                [FieldOffset(0)]
                int hIcon;

                [FieldOffset(0)]
                IntPtr spacer;

                internal TaskDialogIconUnion(int iconHandle)
                {
                    // Zeroed first so the upper half of the 64-bit slot is clear before the 32-bit
                    // value is written over its start.
                    spacer = IntPtr.Zero;
                    hIcon = iconHandle;
                }

                public int Icon { get { return hIcon; } }
            }

            [Flags]
            public enum TaskDialogOptions : uint
            {
                None,
                /// <summary>
                /// Treated as a HREF (using ShellExecute())
                /// </summary>
                EnableHyperlinks = 0x0001,
                UseMainIcon = 0x0002,
                UseFooterIcon = 0x0004,
                AllowCancel = 0x0008,
                UseCommandLinks = 0x0010,
                UseNoIconCommandLinks = 0x0020,
                ExpandFooterArea = 0x0040,
                ExpandedByDefault = 0x0080,
                CheckVerificationFlag = 0x0100,
                ShowProgressBar = 0x0200,  // Hide/show from app
                ShowMarqueeProgressBar = 0x0400,  // Hide/show from app
                UseCallbackTimer = 0x0800,
                PositionRelativeToWindow = 0x1000,
                RightToLeftLayout = 0x2000,
                NoDefaultRadioButton = 0x4000
            }

            /// <summary>
            /// Copies the buttons into one contiguous unmanaged block and returns it, or
            /// IntPtr.Zero for null or empty input. The caller owns the block and must free it with
            /// Marshal.FreeHGlobal.
            /// </summary>
            public static IntPtr ButtonsToPtr(params TaskDialogButton[] buttons)
            {
                if (buttons == null || buttons.Length == 0)
                    return IntPtr.Zero;

                IntPtr ptr, currentButton;
                ptr = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(TaskDialogButton)) *
                    buttons.Length);
                currentButton = ptr;

                foreach (TaskDialogButton element in buttons)
                {
                    // false: the target is freshly allocated, so there is no old structure whose
                    // strings would need releasing.
                    Marshal.StructureToPtr(element, currentButton, false);
                    // Steps one record forward; ToInt64 keeps the addition correct on 64-bit. With
                    // two buttons of size 8, the second is written at ptr + 8.
                    currentButton = (IntPtr)(currentButton.ToInt64() + Marshal.SizeOf(element));
                }

                return ptr;
            }
        }

        public TaskDialog()
        {

        }

        #region cool new syntax 
        /// <summary>
        /// Gets or sets the dialog's title bar caption.
        /// </summary>
        [DefaultValue("")]
        public string Title { get; set; }

        /// <summary>
        /// Gets or sets the small icon to display at the top of the dialog box.
        /// </summary>
        [DefaultValue(0)]
        public Icon MainIcon { get; set; }

        /// <summary>
        /// Gets or sets the body instruction of the dialog box.
        /// </summary>
        [DefaultValue("")]
        public string MainInstruction { get; set; }

        /// <summary>
        /// Gets or sets the body text of the dialog box.
        /// </summary>
        [DefaultValue("")]
        public string Content { get; set; }

        // Progress bar state
        /// <summary>
        /// Gets or sets to the Taskbar progress state.
        /// Set this value to Paused to indicate a paused progress bar.
        /// </summary>
        [DefaultValue(0)]
        public TaskDialogProgressBarState ProgressBarState { get; set; }

        /// <summary>
        /// Created lazily by Buttons. ShowDialog reads mButtons through Buttons.Count first, so it
        /// is never null when indexed there.
        /// </summary>
        TaskDialogButtonCollection<TaskDialogButton> mButtons;
        /// <summary>
        /// Gets the collection of dialog buttons.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public TaskDialogButtonCollection<TaskDialogButton> Buttons
        {
            get
            {
                if (mButtons == null) mButtons = new TaskDialogButtonCollection<TaskDialogButton>(this);
                return mButtons;
            }
        }

        TaskDialogButtonCollection<TaskDialogRadioButton> mRadioButtons;
        /// <summary>
        /// Gets the collection of radio buttons.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public TaskDialogButtonCollection<TaskDialogRadioButton> RadioButtons
        {
            get
            {
                if (mRadioButtons == null) mRadioButtons = new TaskDialogButtonCollection<TaskDialogRadioButton>(this);
                return mRadioButtons;
            }
        }

        /// <summary>
        /// Gets or sets the text to be applied to expando button when in a collapsed state.
        /// </summary>
        [DefaultValue("")]
        public string CollapsedControlText { get; set; }

        /// <summary>
        /// Gets or sets additional information of the dialog box.
        /// The standard expand/collapse button will be created automatically, if this value is assigned.
        /// Web links can be added to this text, by using &lt;A HREF=""&gt;text&lt;/A&gt;. To enable these
        /// links, there's a property EnableHyperLinks.
        /// </summary>
        [DefaultValue("")]
        public string ExpandedInformation { get; set; }

        /// <summary>
        /// Gets or sets the text to be applied to expando button when in an expanded state.
        /// </summary>
        [DefaultValue("")]
        public string ExpandedControlText { get; set; }

        /// <summary>
        /// Gets or sets the text to be applied to verification checkbox.
        /// </summary>
        [DefaultValue("")]
        public string VerificationText { get; set; }

        /// <summary>
        /// Gets or sets the optional footer icon.
        /// </summary>
        [DefaultValue(0)]
        public Icon FooterIcon { get; set; }

        /// <summary>
        /// Gets or sets the footer text of the dialog box. A footer are is a visual area
        /// that is displayed at the bottom of the dialog box spanning its entire width.
        /// </summary>
        [DefaultValue("")]
        public string Footer { get; set; }

        /// <summary>
        /// Gets or sets the common buttons of the dialog.
        /// </summary>
        [DefaultValue(typeof(TaskDialogCommonButtons), "Ok")]
        public TaskDialogCommonButtons CommonButtons { get; set; }

        /// <summary>
        /// Gets or sets the state of the dialogs optional features.
        /// </summary>
        NativeMethods.TaskDialogOptions mOptionals = 
            NativeMethods.TaskDialogOptions.EnableHyperlinks | NativeMethods.TaskDialogOptions.AllowCancel | NativeMethods.TaskDialogOptions.UseCommandLinks;

        /// <summary>
        /// Gets or sets a value indicating whether the dialog box can be canceled.
        /// </summary>
        [DefaultValue(true)]
        public bool AllowCancel
        {
            get
            { return (mOptionals & NativeMethods.TaskDialogOptions.AllowCancel) != 0; }
            set
            {
                if (value)
                    mOptionals |= NativeMethods.TaskDialogOptions.AllowCancel;
                else
                    if ((mOptionals & NativeMethods.TaskDialogOptions.AllowCancel) != 0)
                    mOptionals ^= NativeMethods.TaskDialogOptions.AllowCancel;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether links in the dialogs content are enabled.
        /// </summary>
        [DefaultValue(true)]
        public bool EnableHyperlinks
        {
            get
            {
                return (mOptionals & NativeMethods.TaskDialogOptions.EnableHyperlinks) != 0;
            }
            set
            {
                if (value)
                    mOptionals |= NativeMethods.TaskDialogOptions.EnableHyperlinks;
                else
                    if ((mOptionals & NativeMethods.TaskDialogOptions.EnableHyperlinks) != 0)
                    mOptionals ^= NativeMethods.TaskDialogOptions.EnableHyperlinks;

            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether command links or plain buttons are used.
        /// </summary>
        [DefaultValue(true)]
        public bool UseCommandLinks
        {
            get
            {
                return (mOptionals & NativeMethods.TaskDialogOptions.UseCommandLinks) != 0;
            }
            set
            {
                if (value)
                    mOptionals |= NativeMethods.TaskDialogOptions.UseCommandLinks;
                else
                    if ((mOptionals & NativeMethods.TaskDialogOptions.UseCommandLinks) != 0)
                        mOptionals ^= NativeMethods.TaskDialogOptions.UseCommandLinks;

            }
        }

        /// <summary>
        /// Gets or sets a value indicating wether a progressbar is displayed or not.
        /// </summary>
        [DefaultValue(false)]
        public bool ShowProgressBar
        {
            get { return (mOptionals & NativeMethods.TaskDialogOptions.ShowProgressBar) != 0; }
            set
            {
                if (value)
                    mOptionals |= NativeMethods.TaskDialogOptions.ShowProgressBar;
                else
                    if ((mOptionals & NativeMethods.TaskDialogOptions.ShowProgressBar) != 0)
                    mOptionals ^= NativeMethods.TaskDialogOptions.ShowProgressBar;
            }
        }

        /// <summary>
        /// Get or sets the maximum value of a progress bar.
        /// </summary>
        [DefaultValue(0)]
        public uint ProgressBarMaximum { get; set; }

        /// <summary>
        /// Get or sets the minimum value of a progress bar.
        /// </summary>
        [DefaultValue(0)]
        public uint ProgressBarMinimum { get; set; }

        /// <summary>
        /// Get or sets the current value of a progress bar.
        /// </summary>
        [DefaultValue(0)]
        public uint ProgressBarValue { get; set; }

        /// <summary>
        /// Gets a value indicating whether the verification checkbox is 
        /// checked or not.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool VerificationChecked { get; private set; }

        /// <summary>
        /// Stored but not passed to the native call, which always gets nDefaultButton = 0.
        /// </summary>
        int mDefaultButton = -1;
        /// <summary>
        /// Gets or sets the value of enum TaskDialogResult that specifies which button is the default button.
        /// </summary>
        [DefaultValue(-1)]
        public int DefaultButton
        {
            get { return mDefaultButton; }
            set { mDefaultButton = value; }
        }

        /// <summary>
        /// Same as DefaultButton: ShowDialog sends nDefaultRadioButton = 0 regardless of this
        /// value.
        /// </summary>
        int mDefaultRadionButton = -1;
        /// <summary>
        /// Gets or sets the value of the radio button that should be checked by default.
        /// </summary>
        [DefaultValue(-1)]
        public int DefaultRadioButton
        {
            get { return mDefaultRadionButton; }
            set { mDefaultRadionButton = value; }
        }

        int mSelectedButtonIndex = -1;
        /// <summary>
        /// Gets the index of the selected button.
        /// </summary>
        /// <remarks>
        /// If <see cref="DialogResult"/> is TaskDialogResult.CustomButton
        /// this property returns the custom buttons index which starts at 9.
        /// Otherwise is returns the value of <see cref="TaskDialogResult"/>.
        /// </remarks>
        public int SelectedButtonIndex { get { return mSelectedButtonIndex; } }

        /// <summary>
        /// Gets the selected button if any.
        /// </summary>
        public TaskDialogButton SelectedButton
        {
            get
            {
                // -1 means the dialog was never shown, or the last call failed.
                if (mSelectedButtonIndex > -1)
                {
                    // Values below 9 are common-button results, so the match goes by the Selected
                    // flag set in ShowDialog. Custom buttons start at id 9, so id 11 maps to
                    // Buttons[2].
                    if (mSelectedButtonIndex < 9)
                    {
                        foreach (TaskDialogButton b in Buttons)
                            if (b.Selected)
                                return b;
                    }
                    else
                        return Buttons[mSelectedButtonIndex - 9];
                }
                return null;
            }
        }

        /// <summary>
        /// Gets the index of the selected radio button or -1 if none is selected.
        /// </summary>
        public int SelectedRadioButtonIndex
        {
            get
            {
                for (int i = 0; i < RadioButtons.Count; i++)
                {
                    if (RadioButtons[i].Selected)
                        return i;
                }
                return -1;
            }
        }

        /// <summary>
        /// Gets the selected radio button if any.
        /// </summary>
        public TaskDialogRadioButton SelectedRadioButton
        {
            get
            {
                int i = SelectedRadioButtonIndex;
                return i != -1 ? RadioButtons[i] : null;
            }
        }

        public Icon Icon { get; set; }
        #endregion

        /// <summary>
        /// Shows the dialog modally and returns the pressed button's value cast to
        /// TaskDialogResult, or None when the native call returns an unmapped error. Selection
        /// state on the buttons is reset before each show.
        /// </summary>
        public TaskDialogResult ShowDialog(IWin32Window owner)
        {
            TaskDialogResult res = TaskDialogResult.None;
            SuccessResult sres = SuccessResult.Ok;

            int button, radioButton;
            bool verificationCheckMark;

            // build native structure from wrapper structure
            NativeMethods.TaskDialogButton[] mCommonButtons = new NativeMethods.TaskDialogButton[Buttons.Count];
            NativeMethods.TaskDialogButton[] mCommonRadioButtons = new NativeMethods.TaskDialogButton[RadioButtons.Count];

            // Custom ids start at 9 so they never collide with the common-button result values 0
            // to 8. Buttons and radio buttons that still have no id draw from this one shared
            // counter.
            int currentButtonIndex = 9;
            int i = currentButtonIndex;

            mSelectedButtonIndex = -1;

            for (int buttonIndex = 0; buttonIndex < Buttons.Count; buttonIndex++)
            {
                // Clears the previous run's result, so SelectedButton only reflects this show.
                mButtons[buttonIndex].Selected = false;
                if (mButtons[buttonIndex].Index == -1)
                    mButtons[buttonIndex].Index = i++;

                mCommonButtons[buttonIndex] = new NativeMethods.TaskDialogButton(mButtons[buttonIndex].Index, mButtons[buttonIndex].Text);
            }

            for (int buttonIndex = 0; buttonIndex < RadioButtons.Count; buttonIndex++)
            {
                mRadioButtons[buttonIndex].Selected = false;
                if (mRadioButtons[buttonIndex].Index == -1)
                    mRadioButtons[buttonIndex].Index = i++;

                mCommonRadioButtons[buttonIndex] = new NativeMethods.TaskDialogButton(mRadioButtons[buttonIndex].Index, mRadioButtons[buttonIndex].Text);
            }

            // show task dialog via interop
            IntPtr buttonsRaw = NativeMethods.ButtonsToPtr(mCommonButtons);
            IntPtr radioButtonsRaw = NativeMethods.ButtonsToPtr(mCommonRadioButtons);

            try
            {
                NativeMethods.TaskDialogConfiguration iconStructure = new NativeMethods.TaskDialogConfiguration()
                {
                    cbSize = (uint)Marshal.SizeOf(typeof(NativeMethods.TaskDialogConfiguration)),
                    hwndParent = owner != null ? owner.Handle : IntPtr.Zero,
                    hInstance = IntPtr.Zero,
                    dwFlags = mOptionals,
                    dwCommonButtons = CommonButtons,
                    mainIcon = new NativeMethods.TaskDialogIconUnion(MainIcon != null ? MainIcon.Handle.ToInt32() : 0),
                    footerIcon = new NativeMethods.TaskDialogIconUnion(FooterIcon != null ? FooterIcon.Handle.ToInt32() : 0),
                    cxWidth = 0,
                    cButtons = (uint)Buttons.Count,
                    cRadioButtons = (uint)(RadioButtons.Count),
                    pButtons = buttonsRaw,
                    pRadioButtons = radioButtonsRaw,
                    nDefaultButton = 0,
                    nDefaultRadioButton = 0,
                    pszWindowTitle = Title,
                    pszMainInstruction = MainInstruction,
                    pszContent = Content,
                    pszVerificationText = VerificationText,
                    pszExpandedInformation = ExpandedInformation,
                    pszExpandedControlText = ExpandedControlText,
                    pszCollapsedControlText = CollapsedControlText,
                    pszFooter = Footer,
                };

                // set icon flags
                if (MainIcon != null && MainIcon.Handle != IntPtr.Zero)
                {
                    // 65532 to 65535 are the ids TaskDialogIcons uses for the stock icons. Those
                    // go in without the UseMainIcon flag; any other handle is flagged as a real
                    // icon handle.
                    if (MainIcon.Handle.ToInt32() < 65532 || MainIcon.Handle.ToInt32() > 65535)
                        iconStructure.dwFlags |= NativeMethods.TaskDialogOptions.UseMainIcon; ;
                }

                if (FooterIcon != null && FooterIcon.Handle != IntPtr.Zero)
                {
                    // Same stock-id rule as the main icon, applied with the UseFooterIcon flag.
                    if (FooterIcon.Handle.ToInt32() < 65532 || FooterIcon.Handle.ToInt32() > 65535)
                        iconStructure.dwFlags |= NativeMethods.TaskDialogOptions.UseFooterIcon; ;
                }

                // The unmanaged button arrays must stay allocated until this returns; they are
                // released in the finally block.
                sres = NativeMethods.TaskDialogIndirect(iconStructure, out button, out radioButton, out verificationCheckMark);

                if (sres == SuccessResult.Ok)
                {
                    mSelectedButtonIndex = button;
                    // Ids of 9 and above are mapped back by position, which relies on custom
                    // button ids being 9 + index, as the collection assigns them.
                    if (button >= currentButtonIndex)
                        mButtons[button - currentButtonIndex].Selected = true;
                    else
                        foreach (TaskDialogButton b in mButtons)
                            b.Selected = (int)b.DialogResult == button;

                    // Compares the returned radio id against each radio button's assigned id,
                    // so the button whose id matches is marked selected.
                    for (int j = 0; j < mRadioButtons.Count; j++)
                        mRadioButtons[j].Selected = (mRadioButtons[j].Index == radioButton);

                    VerificationChecked = verificationCheckMark;

                    res = (TaskDialogResult)button;
                }
                else if (sres == SuccessResult.InvalidArgsError)
                    throw new ArgumentException();
                else if (sres == SuccessResult.OutOfMemoryError)
                    throw new OutOfMemoryException();
                else if (sres == SuccessResult.FailError)
                    throw new InvalidOperationException();
            }
            catch (Exception exc)
            {
                throw exc;
            }
            finally
            {
                // Both blocks are freed on success and on failure. ButtonsToPtr returns Zero for
                // empty arrays, so those are skipped.
                if (buttonsRaw != IntPtr.Zero)
                    Marshal.FreeHGlobal(buttonsRaw);
                if (radioButtonsRaw != IntPtr.Zero)
                    Marshal.FreeHGlobal(radioButtonsRaw);
            }

            return res;
        }
    }
}
