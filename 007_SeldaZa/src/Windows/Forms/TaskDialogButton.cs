/*
 * Defines task dialog buttons: a base with text, a numeric id and a Selected flag; a push button
 * that can stand for a standard result; and a radio button. Ids below 9 are reserved for standard
 * results, so custom push buttons use ids from 9 upward, and the collection and dialog map ids
 * back to buttons.
 */
using System;
using System.ComponentModel;

namespace SeldaZa.Windows.Forms
{
    public class TaskDialogButtonBase
    {
        public TaskDialogButtonBase(string text)
        {
            Text = text;
        }

        /// <summary>
        /// -1 means no id is assigned, which the collection treats as not yet owned.
        /// </summary>
        protected int mIndex = -1;
        [DefaultValue(-1)]
        public virtual int Index { get { return mIndex; } internal set { mIndex = value; } }

        public string Text { get; set; }

        /// <summary>
        /// Gets a value indicating if this button was pressed.
        /// </summary>
        public bool Selected { get; internal set; }

        public override string ToString()
        {
            // For example, a TaskDialogRadioButton with Text "Yes" yields "RadioButton, Text:
            // Yes".
            return GetType().Name.Replace("TaskDialog", "") + ", Text: " + Text;
        }
    }

    public class TaskDialogButton : TaskDialogButtonBase
    {
        public TaskDialogButton(string text)
            : base(text)
        {
        }

        TaskDialogResult mDialogResult;
        /// <summary>
        /// Gets or set a value indicating if the button is a standard dialog button.
        /// If a standard button is passed as a TaskButton to TaskDialog.Buttons
        /// then the TaskDialogResult result is thise value.
        /// </summary>
        [DefaultValue(TaskDialogResult.None)]
        public TaskDialogResult DialogResult
        {
            get { return mDialogResult; }
            set
            {
                // Only 0 through 8 is accepted, the range kept below custom ids.
                if ((int)value < 0 || (int)value > 8)
                    throw new InvalidEnumArgumentException("value", (int)value, typeof(TaskDialogResult));
                mDialogResult = value;
            }
        }

        public override int Index
        {
            get
            {
                // A button bound to a standard result reports that result as its id, so the stored
                // id is ignored.
                if (mDialogResult != TaskDialogResult.None)
                    return (int)mDialogResult;
                return base.Index;
            }
            internal set
            {
                if (value != mIndex)
                {
                    // Negative values collapse to -1 and values 0 to 8 throw, so a stored id is
                    // either -1 or at least 9.
                    if (value < -1)
                        value = -1;
                    if (value > -1 && value < 9)
                        throw new ArgumentOutOfRangeException("Index");
                    mIndex = value;
                }
            }
        }

        /// <summary>
        /// Designer convention: Index is written only for custom buttons with an assigned id.
        /// </summary>
        bool ShouldSerializeIndex()
        {
            return mIndex >= 9 && mDialogResult == TaskDialogResult.None;
        }

        void ResetIndex()
        {
            mIndex = -1;
        }
    }

    public class TaskDialogRadioButton : TaskDialogButtonBase
    {
        public TaskDialogRadioButton(string text)
            : base(text)
        {
        }
    }
}
