using System;
using System.Reflection;
using System.Windows.Forms;
using SeldaZa.Windows.Forms;
using Xunit;

namespace ImageViewer.Tests.SeldaZa
{
    public class SeldaZaScreenTests
    {
        /// <summary>
        /// The message box form reports back to its CustomMessageBox: the verification toggled
        /// once shown, a link click with the part it sits in, and its closing, where an OK-only
        /// dialog turns Cancel into OK.
        /// </summary>
        [Fact]
        public void CustomMessageBoxForm_ReportsToItsMessageBox()
        {
            var box = new CustomMessageBox { Caption = "Save", ContentMessage = "See the help page.", Verification = "Don't ask again" };
            CustomMessageBoxLinkClickedEventArgs link = null;
            DialogResult closing = DialogResult.None;
            box.LinkClicked += (s, e) => link = e;
            using (var form = new CustomMessageBoxForm2(box) { Links = new[] { "help" } })
            {
                box.Closing += (s, e) => closing = form.DialogResult;
                // Shown handlers run before the form starts listening to the checkbox.
                form.Shown += (s, e) => form.BeginInvoke((Action)delegate
                {
                    ((CheckBox)form.Controls.Find("chVerification", true)[0]).Checked = true;
                    var label = (LinkLabel)form.Controls.Find("lkContent", true)[0];
                    typeof(LinkLabel).GetMethod("OnLinkClicked", BindingFlags.NonPublic | BindingFlags.Instance)
                        .Invoke(label, new object[] { new LinkLabelLinkClickedEventArgs(label.Links[0], MouseButtons.Left) });
                    form.DialogResult = DialogResult.Cancel;
                });

                Assert.Equal(DialogResult.OK, form.ShowDialog());
            }
            Assert.True(box.VerificationChecked);
            Assert.Equal(CustomMessageBox.MessagePart.Content, link.LinkSource);
            Assert.Equal("help", link.Text);
            Assert.Equal(DialogResult.OK, closing);
        }
    }
}
