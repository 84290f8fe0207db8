/*
 * Drives UpdateForm on its own thread through InstallServiceFixture and a PackageServer that
 * serves module packages. Every control access goes through OnUi, which runs it on the form's UI
 * thread, and private controls are reached by reflection through Field. Run waits until OnLoad has
 * listed the expected modules, and Answer waits for the MessageForm that follows, clicks one of
 * its buttons and returns its text. The tests cover a full install with relaunch, an MD5 mismatch
 * followed by a retry and then Cancel, and a query error shown in place of the module list.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Syromex.SharpUpgrade.Helpers;
using Syromex.UpgradeWrap.Helpers;
using WUL.Ctrls;
using Xunit;

namespace Syromex.SharpUpgrade.Tests
{
    public class UpdateFormTests
    {
        /// <summary>
        /// Controls are private fields of the form, so they are looked up by name through
        /// reflection.
        /// </summary>
        private static T Field<T>(Form form, string name)
        {
            return (T)form.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
        }

        /// <summary>
        /// Controls must be touched on the thread that created them, so the call goes through
        /// Invoke, which blocks until the function returns its result.
        /// </summary>
        private static T OnUi<T>(Form form, Func<T> func)
        {
            return (T)form.Invoke(func);
        }

        /// <summary>Runs the form and waits until OnLoad has listed the given number of modules.</summary>
        private static Thread Run(DisplayParameters parameters, int items, out UpdateForm form)
        {
            // The form is created and run on its own thread with a null owner window; form is set
            // by that call.
            Thread thread = InstallServiceFixture.RunForm(() => new UpdateForm(new Win32Window(IntPtr.Zero), parameters), out form);
            // An out parameter cannot be used inside a lambda, so a local copy is taken.
            UpdateForm f = form;
            // The designer's page shows before OnLoad fills the list.
            Assert.True(InstallServiceFixture.WaitFor(() => f.IsHandleCreated
                && OnUi(f, () => Field<GFlowLayoutPanel>(f, "listPanel").Controls.OfType<UpdatingInfoListItem>().Count()) == items, 30000));
            return thread;
        }

        /// <summary>Waits for the MessageForm the form shows, clicks its button and returns its message.</summary>
        private static string Answer(UpdateForm form, string button)
        {
            MessageForm msg = null;
            // Polls for up to 30 seconds for a visible MessageForm among the open forms.
            Assert.True(InstallServiceFixture.WaitFor(() => (msg = OnUi(form, () => Application.OpenForms.OfType<MessageForm>().FirstOrDefault(m => m.Visible))) != null, 30000));
            // The message text is read and the button is clicked on the dialog's own thread;
            // clicking closes it and lets the form go on.
            return OnUi(msg, () =>
            {
                string text = Field<GLabel>(msg, "labMessage").Text;
                Field<GButton>(msg, button).PerformClick();
                return text;
            });
        }

        private static void Install(UpdateForm form)
        {
            // The dummy return 0 is needed because OnUi takes a Func<T>.
            OnUi(form, () => { Field<GButton>(form, "btnInstall").PerformClick(); return 0; });
        }

        [Fact]
        public void InstallAndOkDownloadsClosesTheAppInstallsRelaunchesAndCloses()
        {
            using (var env = new InstallServiceFixture())
            using (var server = new PackageServer())
            {
                byte[] a = env.Package("modA", 0), b = env.Package("modB", 0);
                UpdateForm form;
                // Prepare returns the DisplayParameters the form is built from; two modules must
                // be listed.
                Thread thread = Run(env.Prepare(false,
                    InstallServiceFixture.Module("modA", server.Add("/modA.sh", a), a),
                    InstallServiceFixture.Module("modB", server.Add("/modB.sh", b), b)), 2, out form);

                Install(form);
                // After the download finishes, the form asks whether to go on, and OK lets it
                // close the app, install and relaunch.
                Assert.Equal(Languages.INF_DownCompleted, Answer(form, "btnOK"));

                env.AssertModAAndModBInstalledAndAppRelaunched(thread);
            }
        }

        [Fact]
        public void AnMd5MismatchIsShownInstallTriesAgainAndCancelLeavesTheApp()
        {
            using (var env = new InstallServiceFixture())
            using (var server = new PackageServer())
            {
                byte[] a = env.Package("modA", 0);
                // The server sends another package at modA's URL while the module info describes
                // a, so the downloaded file fails the MD5 check.
                string url = server.Add("/modA.sh", env.Package("other", 0));
                UpdateForm form;
                Thread thread = Run(env.Prepare(false, InstallServiceFixture.Module("modA", url, a)), 1, out form);

                Install(form);
                Assert.Equal(Languages.UpdateForm_Md5error, Answer(form, "btnOK"));
                // After the error, btnInstall is enabled again so that the user can retry.
                Assert.True(InstallServiceFixture.WaitFor(() => OnUi(form, () => Field<GButton>(form, "btnInstall").Enabled), 10000));

                // The right file now: the download completes, and Cancel closes without updating.
                server.Add("/modA.sh", a);
                Install(form);
                Assert.Equal(Languages.INF_DownCompleted, Answer(form, "btnCancel"));
                Assert.True(thread.Join(10000), "the form did not close");
                // Cancel after a completed download leaves the app running and installs nothing.
                Assert.False(env.App.HasExited);
                Assert.Empty(env.Traces());
            }
        }

        [Fact]
        public void AQueryErrorShowsItsMessageInsteadOfTheList()
        {
            using (var env = new InstallServiceFixture())
            {
                DisplayParameters parameters = env.Prepare(false);
                // The query error flag is set before the form is built, so OnLoad lists no
                // modules.
                parameters.bQueryUpgradeError = true;
                UpdateForm form;
                Thread thread = Run(parameters, 0, out form);
                // The form must switch to InforPage, show the query failure text and hide
                // btnInstall.
                Assert.True(InstallServiceFixture.WaitFor(() => OnUi(form, () => Field<GWizardControl>(form, "pageControl").ActivePage == Field<GWizardPage>(form, "InforPage")
                    && Field<GLabel>(form, "lblInformation").Text == Languages.INF_QueryUpdateFail
                    && !Field<GButton>(form, "btnInstall").Visible), 30000));
                // Cancel is the only way out here, and the thread must end within 10 seconds.
                OnUi(form, () => { Field<GButton>(form, "btnCancel").PerformClick(); return 0; });
                Assert.True(thread.Join(10000), "the form did not close");
            }
        }
    }
}
