/*
 * Checks the rules of BaseAsyncTask from outside. A cancel before start completes at once as
 * Cancelled, and BeginPreventCancel and EndPreventCancel nest and can hold back a cancel. WaitDone
 * is true only after a successful completion, handlers added late are still called, and progress
 * is capped at 100.
 */
using System.Threading;
using Syromex.UpgradeWrap.Tasks;
using Xunit;

namespace Syromex.SharpUpgrade.Tests
{
    public class BaseAsyncTaskTests
    {
        class RunningTask : BaseAsyncTask
        {
            /// <summary>
            /// A task that is not Running completes itself on Cancel. Setting Running gives the
            /// tests the state of an active task, whose completion is left to its own work.
            /// </summary>
            public RunningTask() { State = AsyncTaskState.Running; }
        }

        [Fact]
        public void CancelBeforeStartCompletesAsCancelled()
        {
            var task = new BaseAsyncTask();
            var done = new ManualResetEvent(false);
            TaskCompletedStatus status = TaskCompletedStatus.None;
            // The test waits for the event instead of reading the status at once, because the
            // event may come from another thread.
            task.Completed += (s, e) => { status = e.Status; done.Set(); };
            task.Cancel();
            Assert.True(done.WaitOne(5000));
            Assert.Equal(TaskCompletedStatus.Cancelled, status);
            // WaitDone is false after a cancelled completion, as it is after the failed one below.
            Assert.False(task.WaitDone(100));
        }

        [Fact]
        public void PreventedCancelIsReplayedOnlyWhenAsked()
        {
            var task = new RunningTask();
            task.BeginPreventCancel();
            task.Cancel();
            Assert.False(task.IsCancelled);
            // False drops the held cancel instead of replaying it.
            task.EndPreventCancel(false);
            Assert.False(task.IsCancelled);
            // The dropped cancel is not replayed by a later pair.
            task.BeginPreventCancel();
            task.EndPreventCancel(true);
            Assert.False(task.IsCancelled);

            task.BeginPreventCancel();
            task.BeginPreventCancel();
            task.Cancel();
            // Only the outermost EndPreventCancel(true) replays the held cancel; the inner one
            // leaves IsCancelled false.
            task.EndPreventCancel(true);
            Assert.False(task.IsCancelled);
            task.EndPreventCancel(true);
            Assert.True(task.IsCancelled);
            // A running task completes itself after a cancel.
            Assert.False(task.IsCompleted);
        }

        [Fact]
        public void WaitDoneReturnsOnCompletionAndLateSubscribersAreCalled()
        {
            var task = new RunningTask();
            new Thread(() => { Thread.Sleep(200); task.FireCompleted(true); }).Start();
            Assert.True(task.WaitDone(5000));

            var late = new ManualResetEvent(false);
            var added = new ManualResetEvent(false);
            object state = null;
            // Added after completion, yet still called with the recorded Success status.
            task.Completed += (s, e) => { if (e.Status == TaskCompletedStatus.Success) late.Set(); };
            // AddCompleteEvent hands this handler its own user state, "mine", not the task's.
            task.AddCompleteEvent((s, e) => { state = e.UserState; added.Set(); }, "mine");
            Assert.True(late.WaitOne(5000));
            Assert.True(added.WaitOne(5000));
            Assert.Equal("mine", state);
        }

        [Fact]
        public void FailedCompletionCarriesItsErrorAndProgressIsCapped()
        {
            var task = new RunningTask();
            int percent = 0;
            task.ProgressChanged += (s, e) => percent = e.ProgressPercentage;
            task.OnProgress(150);
            Assert.Equal(100, percent);

            AsyncTaskCompletedEventArgs args = null;
            task.Completed += (s, e) => args = e;
            // Read with no wait, so the handler has already run when FireCompleted returns; the
            // exception's message becomes ErrorText.
            task.FireCompleted(new System.IO.IOException("disk full"));
            Assert.Equal(TaskCompletedStatus.Failed, args.Status);
            Assert.Equal("disk full", args.ErrorText);
            Assert.False(task.WaitDone(0));
        }
    }
}
