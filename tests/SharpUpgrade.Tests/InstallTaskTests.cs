/*
 * Runs InstallTask against the install service that InstallServiceFixture provides, with one
 * package per module written into the fixture's WorkDir. Run subscribes to the task's three events
 * and records them into one list in the order they fire, so a test can check their interleaving.
 * Each test then checks the completed status, the error text, that event list, the fixture's
 * Traces and the module-updated record. The second test reuses the same modules and fixture for a
 * failing run, so state from the first run carries into the second.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Syromex.UpgradeWrap.Helpers;
using Syromex.UpgradeWrap.Tasks;
using Xunit;

namespace Syromex.SharpUpgrade.Tests
{
    public class InstallTaskTests
    {
        /// <summary>Writes each module's package into the fixture's WorkDir, where DownloadTask would have saved it.</summary>
        private static Dictionary<string, ModuleUpgradeInfo> Packages(InstallServiceFixture env, params int[] exitCodes)
        {
            var modules = new Dictionary<string, ModuleUpgradeInfo>();
            // Module ids are built from the position: index 0 gives "modA" and index 1 gives
            // "modB", and each id also names its package file.
            for (int i = 0; i < exitCodes.Length; i++)
            {
                string id = "mod" + (char)('A' + i);
                // exitCodes[i] is passed as the exit code for that module's package; a nonzero
                // value such as 3 is what makes that module's install fail.
                byte[] body = env.Package(id, exitCodes[i]);
                File.WriteAllBytes(Path.Combine(env.WorkDir, id + ".sh"), body);
                // The same bytes that were written to disk are handed to Module, so the module
                // info and the file in WorkDir describe the same package.
                modules[id] = InstallServiceFixture.Module(id, "", body);
            }
            env.Prepare(false, modules.Values.ToArray());
            return modules;
        }

        /// <summary>
        /// All handlers are attached before Start so that no event is missed; each handler appends
        /// one string, "top", "id:Status" or "N%", to the shared list.
        /// </summary>
        private static InstallTask Run(InstallServiceFixture env, string portPath, Dictionary<string, ModuleUpgradeInfo> modules, List<string> events)
        {
            var task = new InstallTask(portPath, env.WorkDir, modules);
            task.InstallCancelTop += (s, e) => events.Add("top");
            task.InstallItemCompleted += (s, e) => events.Add(e.UserState + ":" + e.Status);
            task.ProgressChanged += (s, e) => events.Add(e.ProgressPercentage + "%");
            task.Start();
            // WaitDone waits at most 30 seconds; if the task is still running after that, the
            // IsCompleted assertion fails instead of the test hanging.
            task.WaitDone(30000);
            Assert.True(task.IsCompleted);
            return task;
        }

        [Fact]
        public void InstallsEveryModuleThroughTheService()
        {
            using (var env = new InstallServiceFixture())
            {
                var modules = Packages(env, 0, 0);
                var events = new List<string>();
                InstallTask task = Run(env, env.PortPath, modules, events);

                Assert.Equal(TaskCompletedStatus.Success, task.CompletedStatus);
                // With two modules, each completion is followed by a progress step of half the
                // total, giving 50% after modA and 100% after modB.
                Assert.Equal(new[] { "top", "modA:Success", "50%", "modB:Success", "100%" }, events);
                Assert.Equal(new[] { "modA", "modB" }, env.Traces());
                // Each successfully installed module is recorded under its id with the version
                // "id.2".
                Assert.Equal(new Dictionary<string, string> { { "modA", "modA.2" }, { "modB", "modB.2" } }, RecordFileHelper.ReadModuleUpdated());
            }
        }

        [Fact]
        public void FailsOnANonZeroExitCodeOrAMissingPortFile()
        {
            using (var env = new InstallServiceFixture())
            {
                // modA's package exits with 3 and modB's with 0, so the task ends Failed but still
                // goes on to install modB.
                var modules = Packages(env, 3, 0);
                var events = new List<string>();
                InstallTask task = Run(env, env.PortPath, modules, events);

                Assert.Equal(TaskCompletedStatus.Failed, task.CompletedStatus);
                Assert.Contains("modA", task.ErrorText);
                Assert.DoesNotContain("modB", task.ErrorText);
                Assert.Equal(new[] { "top", "modA:Failed", "50%", "modB:Success", "100%" }, events);
                // Only the module whose install succeeded reaches the module-updated record.
                Assert.Equal(new[] { "modB" }, RecordFileHelper.ReadModuleUpdated().Keys);

                string noPort = Path.Combine(env.WorkDir, "noport");
                events.Clear();
                // The port path points at a file that does not exist, so the run fails before any
                // module starts and raises no events at all.
                task = Run(env, noPort, modules, events);
                Assert.Equal(TaskCompletedStatus.Failed, task.CompletedStatus);
                Assert.Contains(noPort, task.ErrorText);
                Assert.Empty(events);
                // The traces still show only the two installs from the first run; the failed
                // second run added nothing.
                Assert.Equal(new[] { "modA", "modB" }, env.Traces());
            }
        }
    }
}
