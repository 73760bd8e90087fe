/*
 * Shows a modal ReportErrorForm filled from the arguments and returns the DialogResult from
 * ShowDialog. The overloads without an owner forward to matching overloads with a null owner, and
 * that null makes the dialog center on the screen. Only the longest overload handles a footer. It
 * turns each anchor tag in the footer into its inner text and records a ReportErrorLinkArea for
 * it, then passes those areas to the form after the rewritten text is set.
 */
using System;
using System.Windows.Forms;
using System.Text.RegularExpressions;
using System.Collections.Generic;

namespace SeldaZa.Windows.Forms
{
    public static class ReportErrorMessageBox
    {
        public static DialogResult Show(string message)
        {
            return Show((IWin32Window)null, message);
        }

        /// <summary>
        /// Passes caption twice, so the same text becomes both the window title and the
        /// instruction.
        /// </summary>
        public static DialogResult Show(string message, string caption)
        {
            return Show((IWin32Window)null, message, caption, caption);
        }
        
        public static DialogResult Show(string message, string caption, string instruction)
        {
            return Show((IWin32Window)null, message, caption, instruction);
        }

        public static DialogResult Show(string message, string caption, string instruction, string expandedMessage)
        {
            return Show((IWin32Window)null, message, caption, instruction, expandedMessage);
        }

        public static DialogResult Show(string message, string caption, string instruction, string expandedMessage, string footer)
        {
            // Passes null for errordetails, so FormatErrorDetails is not called for this overload.
            return Show((IWin32Window)null, message, caption, instruction, expandedMessage, null, footer);
        }

        /// <summary>
        /// Sets only Message; the title, instruction and other texts keep whatever the form starts
        /// with.
        /// </summary>
        public static DialogResult Show(IWin32Window form, string message)
        {
            var f = new ReportErrorForm
            {
                Message = message
            };

            // With a null owner the dialog centers on the screen; with an owner, the form keeps
            // its own StartPosition and the owner is passed to ShowDialog.
            if (form == null) 
                f.StartPosition = FormStartPosition.CenterScreen;

            return form != null ? f.ShowDialog(form) : f.ShowDialog();
        }

        public static DialogResult Show(IWin32Window form, string message, string caption)
        {
            return Show(form, message, caption, caption);
        }

        public static DialogResult Show(IWin32Window form, string message, string caption, string instruction)
        {
            // Instruction falls back to the caption only when instruction is null or empty and
            // caption is not. For example, caption "Save failed" with instruction "" gives
            // instruction "Save failed", while an empty caption and empty instruction leave the
            // instruction empty.
            var f = new ReportErrorForm
            {
                Text = caption,
                Instruction = string.IsNullOrEmpty(instruction) && !string.IsNullOrEmpty(caption) ? caption : instruction,
                Message = message,
            };

            if (form == null)
                f.StartPosition = FormStartPosition.CenterScreen;

            return form != null ? f.ShowDialog(form) : f.ShowDialog();
        }

        public static DialogResult Show(IWin32Window form, string message, string caption, string instruction, string expandedMessage)
        {
            var f = new ReportErrorForm
            {
                Text = caption,
                Instruction = string.IsNullOrEmpty(instruction) && !string.IsNullOrEmpty(caption) ? caption : instruction,
                Message = message,
                ExpandedMessage = expandedMessage
            };

            if (form == null)
                f.StartPosition = FormStartPosition.CenterScreen;

            return form != null ? f.ShowDialog(form) : f.ShowDialog();
        }

        public static DialogResult Show(IWin32Window form, string message, string caption, string instruction, string expandedMessage, string errordetails)
        {
            var f = new ReportErrorForm
            {
                Text = caption,
                Instruction = string.IsNullOrEmpty(instruction) && !string.IsNullOrEmpty(caption) ? caption : instruction,
                Message = message,
                ExpandedMessage = expandedMessage,
                ErrorDetails = errordetails
            };

            if (form == null)
                f.StartPosition = FormStartPosition.CenterScreen;

            return form != null ? f.ShowDialog(form) : f.ShowDialog();
        }

        /// <summary>
        /// The icon defaults to the error icon when the caller does not pass one.
        /// </summary>
        public static DialogResult Show(IWin32Window form, string message, string caption, string instruction, string expandedMessage, string errordetails, string footer, MessageBoxIcon icon = MessageBoxIcon.Error)
        {
            List<ReportErrorLinkArea> linkareas = null;
            var fMessage = footer;

            // A footer that is null, empty or at most 5 characters long is shown as given, with no
            // link areas.
            if (!string.IsNullOrEmpty(fMessage) && footer.Length > 5)
            {
                // Matches a tags whose attributes are name="value" pairs. The inner text may
                // contain no angle brackets, attribute values no angle brackets or double quotes,
                // and attribute names only letters and hyphens.
                var pattern = @"(?<outerHtml><(?<tag>a)\s*(?<attributes>(?<attribute>(?<attributeName>[a-zA-Z\-]*)=""(?<attributeValue>[^<>\""]*)""\s*)*)>(?<innerHtml>[^<>]*?)</\k<tag>>)+";
                var matches = Regex.Matches(fMessage, pattern, RegexOptions.Multiline);

                if (matches != null && matches.Count > 0)
                {
                    // hLength holds each match's full length and lines up with linkareas by
                    // position.
                    var hLength = new List<int>();
                    linkareas = new List<ReportErrorLinkArea>();
                    // totalLength counts the characters that earlier tags lose when each is
                    // reduced to its inner text.
                    var totalLength = 0;

                    foreach (Match current in matches)
                    {
                        // Start is the tag's index in the rewritten footer, and Length is the
                        // inner text length, not the tag length.
                        var hReference = new ReportErrorLinkArea(current.Index - totalLength, current.Groups["innerHtml"].Length, current.Groups["innerHtml"].Value, null);

                        if (current.Groups["attributes"].Success 
                            && current.Groups["attribute"].Success 
                            && current.Groups["attribute"].Captures.Count > 0)
                        {
                            // Each attribute adds one attributeName capture and one attributeValue
                            // capture, so hIndex picks the value that belongs to the same
                            // attribute as the name.
                            var hIndex = 0;

                            foreach (Capture attName in current.Groups["attributeName"].Captures)
                            {
                                // Only the first attribute named exactly href, in lower case, sets
                                // Uri; if there is none, Uri stays null.
                                if (attName.Value == "href")
                                {
                                    hReference.Uri = current.Groups["attributeValue"].Captures[hIndex].Value;
                                    break;
                                }
                                hIndex++;
                            }
                        }

                        linkareas.Add(hReference);
                        hLength.Add(current.Length);
                        // For the footer Voir <a href="u">ici</a>, the match starts at 5 and is 19
                        // characters long with 3 inner characters. The area therefore gets Start
                        // 5, Length 3 and Text "ici", and totalLength grows by 16.
                        totalLength += current.Length - current.Groups["innerHtml"].Length;
                    }

                    // Each tag is replaced by its inner text. Start already excludes the characters
                    // removed by earlier tags, so later indexes fall in the shortened string. For
                    // example, an 18-character tag around "go" pulls every later link 16
                    // characters left.
                    foreach (var area in linkareas)
                    {
                        // IndexOf finds the area by reference, which gives its position so the
                        // matching full tag length is removed. In the example above, the footer
                        // becomes "Voir ici".
                        fMessage = fMessage.Remove(area.Start, hLength[linkareas.IndexOf(area)]).Insert(area.Start, area.Text);
                        totalLength += hLength[linkareas.IndexOf(area)] - area.Length;
                    }
                }
            }

            var f = new ReportErrorForm
            {
                Text = caption,
                Instruction = string.IsNullOrEmpty(instruction) && !string.IsNullOrEmpty(caption) ? caption : instruction,
                Message = message,
                ExpandedMessage = expandedMessage,
                ErrorDetails = errordetails,
                FooterMessage = fMessage,
                DialogIcon = icon
            };

            if (form == null)
                f.StartPosition = FormStartPosition.CenterScreen;

            // FormatErrorDetails runs only when details text was given.
            if (!string.IsNullOrEmpty(errordetails))
                f.FormatErrorDetails();

            // linkareas is non-null only when the footer was parsed and at least one tag matched.
            // Its Start values index the rewritten FooterMessage, not the raw footer.
            if (linkareas != null)
                f.SetLinkAreas(linkareas.ToArray());

            return form != null ? f.ShowDialog(form) : f.ShowDialog();
        }
    }
}
