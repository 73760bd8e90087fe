/*
 * Defines a cursor type that adds nothing of its own and hands a stream or file name unchanged to
 * the WindowsIcon base constructors.
 */
using System.IO;

namespace SeldaZa.Drawing
{
    public class WindowsCursor : WindowsIcon
    {
        #region Constructor

        public WindowsCursor(Stream stream) : base(stream)
        {
        }

        public WindowsCursor(string filename) : base(filename)
        {
        }
        #endregion
    }
}
