using System;
using System.Windows.Forms;

namespace SeldaZa.Windows.Forms
{
    /// <summary>
    /// Hilfsmethoden für die CustomMessageBox.
    /// </summary>
    public static class CustomMessageBoxUtility
    {
        /// <summary>
        /// Erzeugt ein Linkobjekt für den ersten Treffer
        /// mit dem angegebenen Key im Text.
        /// Falls der Key nicht gefunden wird, wird ein Link mit Länge 0 erzeugt.
        /// </summary>
        public static CustomMessageBox.Link CreateLinkFromText(string text, string key, object linkData = null)
        {
            // IndexOf(string) with no StringComparison compares using the current culture, so the
            // match can differ from an ordinal search. A null text or key throws here, and an
            // empty key is found at index 0 with length 0.
            int index = text.IndexOf(key);
            int linkLength = key.Length;

            // IndexOf returns either -1 or a start that fits inside the text, so a hit always
            // passes here. For example, key "Hilfe" in "Siehe Hilfe" gives index 6, length 5.
            if (index > -1 && index < text.Length)
            {
                return new CustomMessageBox.Link(index, linkLength, linkData);
            }

            // With no match the link covers nothing, but linkData is still kept.
            return new CustomMessageBox.Link(0, 0, linkData);
        }
    }

    /// <summary>
    /// Basisklasse für die einzelnen CostumMessageBoxen.
    /// </summary>
    [System.ComponentModel.DefaultEvent("LinkClicked")]
    public abstract class CostumMessageBoxBase : System.ComponentModel.Component
    {
        /// <summary>
        /// Wird ausgelöst, wenn auf einen Link geklickt wurde.
        /// </summary>
        public event CustomMessageBoxLinkClickedEventHandler LinkClicked;

        /// <summary>
        /// Löst das LinkClicked-Event aus.
        /// </summary>
        protected virtual void OnLinkClicked(object sender, CustomMessageBoxLinkClickedEventArgs e)
        {
            // Reading and calling the field separately lets a handler removed on another thread
            // between the two leave null.
            if (LinkClicked != null)
            {
                // The component passes itself as sender, so the sender argument given to this
                // method is never forwarded.
                LinkClicked(this, e);
            }
        }
    }
}
