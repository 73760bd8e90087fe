/*
 * Exception raised when a locale cannot be resolved, either from a locale name or from a locale
 * code; the code form puts the code's integer value in the message.
 */
using System;

namespace Sims4.Localization.Exceptions
{
    public class LocaleNotFoundException : Exception
    {
        private const string NOTFOUNDMESSAGE_NAME = "Locale was not found! (name: {0})";
        private const string NOTFOUNDMESSAGE_CODE = "Locale was not found! (code: {0})";

        public LocaleNotFoundException(string name) : base($"Locale was not found! (name: {name})")
        {
        }

        public LocaleNotFoundException(LocaleCode code) : base($"Locale was not found! (code: {(int)code})")
        {
        }
    }
}
