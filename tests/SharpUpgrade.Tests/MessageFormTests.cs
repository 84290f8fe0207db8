/*
 * Opens a MessageForm for each MessageBoxButtons layout on its own STA thread. Once the dialog is
 * shown, the test reads which of its three buttons are visible, left to right, clicks btnOK and
 * checks the DialogResult that ShowDialog returns. btnOK's role changes with the layout, which is
 * why the expected results differ.
 */
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using WUL.Ctrls;
using Xunit;

namespace Syromex.SharpUpgrade.Tests
{
    public class MessageFormTests
    {
        [Fact]
        public void EachLayoutShowsItsButtonsAndAnswers()
        {
            // Each case gives the layout, the visible buttons as "Text=DialogResult" in the order
            // btnYes, btnOK, btnCancel, and the result of clicking btnOK; for YesNoCancel, btnOK
            // is the middle button, which shows "No" and answers No.
            var cases = new[]
            {
                (MessageBoxButtons.OK, "OK=OK", DialogResult.OK),
                (MessageBoxButtons.OKCancel, "OK=OK Cancel=Cancel", DialogResult.OK),
                (MessageBoxButtons.YesNo, "Yes=Yes No=No", DialogResult.Yes),
                (MessageBoxButtons.YesNoCancel, "Yes=Yes No=No Cancel=Cancel", DialogResult.No),
                (MessageBoxButtons.RetryCancel, "ReTry=Retry Cancel=Cancel", DialogResult.Retry),
            };
            foreach (var c in cases)
            {
                string layout = null;
                DialogResult result = DialogResult.None;
                // Shows the dialog as UpdateForm does, reads the buttons left to right, then clicks btnOK.
                Thread thread = new Thread(() =>
                {
                    using (var form = new MessageForm("text", "caption", c.Item1, MessageBoxIcon.None, MessageBoxDefaultButton.Button1))
                    {
                        // The buttons are private fields of MessageForm, so they are read by
                        // reflection in a fixed left-to-right order.
                        GButton[] buttons = new[] { "btnYes", "btnOK", "btnCancel" }.Select(n =>
                            (GButton)typeof(MessageForm).GetField(n, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form)).ToArray();
                        // Shown fires once the modal dialog is on screen, so the visible flags are
                        // final; clicking buttons[1], which is btnOK, ends ShowDialog.
                        form.Shown += (s, e) =>
                        {
                            layout = string.Join(" ", buttons.Where(b => b.Visible).Select(b => b.Text + "=" + b.DialogResult));
                            buttons[1].PerformClick();
                        };
                        result = form.ShowDialog();
                    }
                });
                // Windows Forms dialogs need a single-threaded apartment thread.
                thread.SetApartmentState(ApartmentState.STA);
                thread.Start();
                // A dialog that never closes makes Join time out after 10 seconds, and the message
                // names the layout.
                Assert.True(thread.Join(10000), c.Item1 + " did not close");
                Assert.Equal(c.Item2, layout);
                Assert.Equal(c.Item3, result);
            }
        }
    }
}
