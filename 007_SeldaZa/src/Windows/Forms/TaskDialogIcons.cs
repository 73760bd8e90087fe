/*
 * Supplies four shared Icon objects, each made on first read with Icon.FromHandle from a fixed
 * handle value between 65532 and 65535 and then cached in its own static field.
 * TaskDialog.ShowDialog passes such handles straight into the native icon slots, and because they
 * fall in that range it sets neither UseMainIcon nor UseFooterIcon for them.
 */
using System;
using System.Drawing;

namespace SeldaZa.Windows.Forms
{
    public sealed class TaskDialogIcons
    {
        private static Icon _error;
        private static Icon _information;
        private static Icon _shield;
        private static Icon _warning;

        #region Icon handling
        public static Icon Error
        {
            get
            {
                if (_error == null)
                    _error = Icon.FromHandle(new IntPtr(65534));
                return _error;
            }
        }

        public static Icon Information
        {
            get
            {
                if (_information == null)
                    _information = Icon.FromHandle(new IntPtr(65533));
                return _information;
            }
        }

        public static Icon Shield
        {
            get
            {
                if (_shield == null)
                    _shield = Icon.FromHandle(new IntPtr(65532));
                return _shield;
            }
        }

        public static Icon Warning
        {
            get
            {
                if (_warning == null)
                    _warning = Icon.FromHandle(new IntPtr(65535));
                return _warning;
            }
        }
        #endregion
    }
}
