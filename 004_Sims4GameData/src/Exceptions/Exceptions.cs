/*
 * Defines the two exceptions raised when a package cannot be loaded. InvalidPackageException
 * always carries the fixed broken-package text and appends the file name on a new line in single
 * quotes when one is given. InvalidPackageFormatException picks its message from the major and
 * minor version it receives.
 */
using System;

namespace Sims4.GameData.Exceptions {
    public sealed class InvalidPackageException : Exception {
        const string message_broken = "Invalid/Broken or not a valid Package!";

        public InvalidPackageException()
            : base(message_broken) { }

        public InvalidPackageException(string filename)
            : base(filename == null
                   ? message_broken
                   : message_broken + Environment.NewLine + "'" +filename+ "'")
        { }

        public InvalidPackageException(Exception innerException)
            : base(message_broken, innerException) { }

        public InvalidPackageException(string filename, Exception innerException)
            : base(filename == null
                   ? message_broken
                   : message_broken + Environment.NewLine + "'" +filename+ "'", innerException)
        { }
    }
    
    public sealed class InvalidPackageFormatException : Exception
    {
        const string message_oldversion = "Package version lower than 2.1 is not supported!";
        const string message_s3version = "Package 2.0 (Sims3) is not supported!";
        const string message_unkversion = "Unrecognized Package Version!";
        
        string _message = null;
        
        public InvalidPackageFormatException(int major, int minor)
        {
            // Worked cases: major 1 gives the old-version text, 2.0 gives the Sims3 text, and 3 or
            // a negative major gives the unrecognized text. 2.1 and above leave _message null, so
            // Message falls back to the base Exception default.
            if (major >= 0 && major <= 2) {
                if (major < 2) {
                    _message = message_oldversion;
                } else if (minor < 1) {
                    _message = message_s3version;
                }
            } else {
                _message = message_unkversion;
            }
        }

        public override string Message
        {
            get {
                return _message ?? base.Message;
            }
        }
    }
}
