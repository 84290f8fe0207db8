/*
 * Declares the COM-visible contracts of the upgrade tasks, each interface pinned to a Guid from
 * TasksConst. These are the event delegates, the events a client subscribes to, a dispatch
 * interface with one method per event, and read-only views of the progress and completion
 * arguments.
 */
using System;
using System.Runtime.InteropServices;

namespace Syromex.UpgradeWrap.Tasks
{
    public delegate void IProgressChangedEventHandler(object sender, IProgressChangedEventArgs e);

    public delegate void AsyncTaskCompletedEventHandler(object sender, AsyncTaskCompletedEventArgs e);

    [ComVisible(true)]
    [Guid(TasksConst.Guid_IAsyncTask)]
    public interface IAsyncTask
    {
    }

    [ComVisible(true)]
    [Guid(TasksConst.Guid_IAsyncTaskEvents)]
    public interface IAsyncTaskEvents
    {
        event IProgressChangedEventHandler ProgressChanged;
        event AsyncTaskCompletedEventHandler Completed;
        event EventHandler Canceling;
        event EventHandler StateChanged;
    }

    /// <summary>
    /// The source interface that BaseAsyncTask raises its events through.
    /// </summary>
    [ComVisible(true)]
    [Guid(TasksConst.Guid_IAsyncTaskHandlers)]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IAsyncTaskHandlers
    {
        /// <summary>
        /// The method names match the events in IAsyncTaskEvents, so a dispatch client receives
        /// each event under the same name.
        /// </summary>
        void ProgressChanged(object sender, IProgressChangedEventArgs e);
        void Completed(object sender, AsyncTaskCompletedEventArgs e);
        void StateChanged(object sender, EventArgs e);
        void Canceling(object sender, EventArgs e);
    }

    [ComVisible(true)]
    [Guid(TasksConst.Guid_ICancelEventArgs)]
    public interface ICancelEventArgs
    {
        bool Cancel { get; set; }
    }

    [ComVisible(true)]
    [Guid(TasksConst.Guid_IProgressChangedEventArgs)]
    public interface IProgressChangedEventArgs
    {
        int ProgressPercentage { get; }
        object UserState { get; }
    }

    /// <summary>
    /// This is an interface despite its name; as the tests show, a failure puts the exception's
    /// message in ErrorText.
    /// </summary>
    [ComVisible(true)]
    [Guid(TasksConst.Guid_AsyncTaskCompletedEventArgs)]
    public interface AsyncTaskCompletedEventArgs
    {
        TaskCompletedStatus Status { get; }
        int ErrorCode { get; }
        string ErrorText { get; }
        Exception Error { get; }
        object UserState { get; }
    }
}
