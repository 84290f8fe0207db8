/*
 * Runs a cancellable unit of work that reports progress and signals completion once. Callers set
 * the outcome through CompletedStatus, IsSuccess or FireCompleted, and every path ends in
 * DoComplete(AsyncTaskCompletedEventArgs). That method marks the task complete under
 * invokeSyncObject and raises OnCompleted only for its first caller: first the completed delegate,
 * then each callback added with AddCompleteEvent. It then signals the inherited wait handle that
 * WaitDone, WaitResult and Sleep block on. Cancel flags a running task but completes one that is
 * synchronous or still in state None or Waiting, and handlers added after completion are invoked
 * asynchronously instead of being stored.
 */
using System;
using System.Diagnostics;
using System.Collections.Generic;
using System.Threading;
using System.Runtime.Remoting.Messaging;
using System.Runtime.InteropServices;
using Syromex.UpgradeWrap.Helpers;
namespace Syromex.UpgradeWrap.Tasks 
{
    /// <summary>
    /// class for base asynchronized task
    /// </summary>
    [ComSourceInterfaces(typeof(IAsyncTaskHandlers))]
    public class BaseAsyncTask : AsyncResult, IAsyncTask, IAsyncResult, IAsyncTaskEvents
    {
        #region vars
        /// <summary>
        /// Extra completion callbacks, each with its own user state. Keys are unique, so adding the
        /// same delegate twice keeps the first state.
        /// </summary>
        private Dictionary<AsyncTaskCompletedEventHandler, object> completedCallbacks = new Dictionary<AsyncTaskCompletedEventHandler, object>();
        protected bool isCancelled;
        /// <summary>
        /// Starts as Success, so a task completed without any status change reports success, and
        /// IsSuccess is true before the task has run.
        /// </summary>
        protected TaskCompletedStatus status = TaskCompletedStatus.Success;
        protected int lastPercent;
        internal int errorCode;
        internal string errorText;
        internal Exception error;
        /// <summary>
        /// Completion delegate, seeded by the constructor and extended by the Completed event;
        /// OnCompleted invokes it before the callback dictionary.
        /// </summary>
        internal AsyncTaskCompletedEventHandler completed;
        private AsyncTaskState taskState;
        /// <summary>
        /// Nesting count from BeginPreventCancel. While it is above zero, Cancel only records the
        /// request in hasPreventedCancel.
        /// </summary>
        private int preventCancel;
        private bool hasPreventedCancel;
        /// <summary>
        /// Progress and state handlers are stored in plain fields so that their event accessors can
        /// swap them without a lock.
        /// </summary>
        private IProgressChangedEventHandler progressChanged;
        private EventHandler stateChanged;
        #endregion
        #region properties
        public TaskCompletedStatus CompletedStatus
        {
            get
            {
                return status;
            }
            set
            {
                // Setting Cancelled also raises isCancelled; setting any other status leaves that
                // flag as it was.
                status = value;
                if (value == TaskCompletedStatus.Cancelled)
                {
                    isCancelled = true;
                }
            }
        }
        public bool IsSuccess
        {
            get
            {
                return status == TaskCompletedStatus.Success;
            }
            protected set
            {
                // True always forces Success. False turns only Success or None into Failed, so a
                // Cancelled status stays Cancelled.
                if (value)
                {
                    status = TaskCompletedStatus.Success;
                }
                else if (status == TaskCompletedStatus.Success || status == TaskCompletedStatus.None)
                {
                    status = TaskCompletedStatus.Failed;
                }
            }
        }
        public bool IsSuccessCompleted
        {
            get
            {
                return isCompleted && status == TaskCompletedStatus.Success;
            }
        }
        /// <summary>
        /// get the Percent of last process notify
        /// </summary>
        /// <value></value>
        public int LastPercent
        {
            get { return lastPercent; }
        }

        /// <summary>
        /// Gets a value indicating whether the task user has request cancel the task.
        /// </summary>
        /// <value><c>true</c> if [is cancel pending]; otherwise, <c>false</c>.</value>
        public bool IsCancelled
        {
            get { return isCancelled; }
        }

        /// <summary>
        /// Gets the result.
        /// </summary>
        /// <value>The result.</value>
        public virtual object Result
        {
            // Defaults to the boxed IsSuccess. GetCompletedEventArgs catches an exception thrown
            // by an override.
            get { return IsSuccess; }
        }
        /// <summary>
        /// Gets the error text.
        /// </summary>
        /// <value>The error text.</value>
        public string ErrorText
        {
            get
            {
                // Never returns null; an unset text reads as an empty string.
                if (errorText == null)
                {
                    return string.Empty;
                }

                return errorText;
            }
            set
            {
                errorText = value;
            }
        }

        /// <summary>
        /// Gets the error code.
        /// </summary>
        /// <value>The error code.</value>
        public int ErrorCode
        {
            get { return errorCode; }
            set { errorCode = value; }
        }

        /// <summary>
        /// Gets the exception if the task internal 
        /// process throws exception.
        /// </summary>
        /// <value>The error.</value>
        public Exception Error
        {
            get { return error; }
            protected set
            {
                error = value;
                // Fills errorText from the exception only when no text is set yet, so an existing
                // text is kept.
                if (value != null && string.IsNullOrEmpty(errorText))
                {
                    errorText = value.Message;
                }
            }
        }

        public AsyncTaskState State
        {
            get { return taskState; }
            protected set { taskState = value; }
        }
        #endregion
        #region events
        public event IProgressChangedEventHandler ProgressChanged
        {
            add
            {
                // Retry loop: if another thread changes the field between the read and
                // CompareExchange, the returned value differs from expected and the combine is
                // redone on it, so concurrent subscriptions are not lost.
                IProgressChangedEventHandler current = this.progressChanged;
                IProgressChangedEventHandler expected;
                do
                {
                    expected = current;
                    IProgressChangedEventHandler combined = (IProgressChangedEventHandler)Delegate.Combine(expected, value);
                    current = Interlocked.CompareExchange(ref this.progressChanged, combined, expected);
                }
                while (current != expected);
            }
            remove
            {
                IProgressChangedEventHandler current = this.progressChanged;
                IProgressChangedEventHandler expected;
                do
                {
                    expected = current;
                    IProgressChangedEventHandler reduced = (IProgressChangedEventHandler)Delegate.Remove(expected, value);
                    current = Interlocked.CompareExchange(ref this.progressChanged, reduced, expected);
                }
                while (current != expected);
            }
        }
        public event AsyncTaskCompletedEventHandler Completed
        {
            add
            {
                // Under the lock, so a handler added while the task is completing is either in the
                // list when it fires or is called here; it is never missed and never run twice.
                lock (invokeSyncObject)
                {
                    if (isCompleted == false)
                    {
                        completed += value;
                    }
                    else
                    {
                        if (value != null)
                        {
                            // BeginInvoke runs the late handler on a thread-pool thread, with
                            // arguments built from the current status.
                            value.BeginInvoke(this, GetCompletedEventArgs(), null, null);
                        }
                    }
                }
                // The hook runs for every handler added, late or not, and also for null.
                OnHandleCompletedEvent(value);
            }
            // Removal is not under the lock and does not touch completedCallbacks.
            remove { completed -= value; }
        }

        /// <summary>
        /// Raised through DelegateHelper.Call by OnCanceling, and Waiting by OnWaiting.
        /// </summary>
        public event EventHandler Canceling;

        public event EventHandler Waiting;
        public event EventHandler StateChanged
        {
            add
            {                
                EventHandler current = this.stateChanged;
                EventHandler expected;
                do
                {
                    expected = current;
                    EventHandler combined = (EventHandler)Delegate.Combine(expected, value);
                    current = Interlocked.CompareExchange(ref this.stateChanged, combined, expected);
                }
                while (current != expected);
            }
            remove
            {
                EventHandler current = this.stateChanged;
                EventHandler expected;
                do
                {
                    expected = current;
                    EventHandler reduced = (EventHandler)Delegate.Remove(expected, value);
                    current = Interlocked.CompareExchange(ref this.stateChanged, reduced, expected);
                }
                while (current != expected);
            }
        }
        
        #endregion

        public BaseAsyncTask() : base() { }

        public BaseAsyncTask(AsyncTaskCompletedEventHandler completed, object userState)
            : this()
        {
            // This handler starts the completed delegate. userState is what AsyncState,
            // OnProgress(int) and the completion arguments carry.
            this.completed = completed;
            this.userState = userState;
        }
        #region methods
        protected override void Dispose(bool disposing) {
            // Disposing an unfinished task cancels it first, which may complete it before the wait
            // handle is closed.
            if (disposing && !isCompleted) {
                this.Cancel();
            }
            base.Dispose(disposing);
        }

        public virtual void Cancel()
        {
            // Once the task is completed or already cancelled, further calls do nothing.
            if (IsCompleted || isCancelled)
            {
                return;
            }
            // While cancelling is held back, the request is only remembered so EndPreventCancel
            // can replay it.
            if (preventCancel > 0)
            {
                hasPreventedCancel = true;
                return;
            }

            isCancelled = true;
            status = TaskCompletedStatus.Cancelled;
            OnCanceling(EventArgs.Empty);
            // A running asynchronous task is only flagged here; the code doing the work must check
            // IsCancelled and complete it.
            if (synchronous || taskState == AsyncTaskState.None ||
                taskState == AsyncTaskState.Waiting)
            {
                //to avoid one task cancel itself in OnStateChanged 
                if (synchronous == true)
                {
                    DoComplete();
                }
                else
                {
                    // The thread pool lets Cancel return before completion handlers run.
                    ThreadPool.QueueUserWorkItem(DoComplete);
                }
            }
        }

        public bool IsPreventingCancel
        {
            get { return preventCancel > 0;}
        }
        /// <summary>
        /// Calls nest, and each one needs a matching EndPreventCancel.
        /// </summary>
        public void BeginPreventCancel()
        {
            preventCancel++;
        }

        public void EndPreventCancel(bool reDoPreventedCancel)
        {
            // Only the outermost End may replay a cancel that was held back; pass false to drop
            // it. Either way the held-back cancel is then cleared. Unbalanced calls drive the count
            // below zero.
            preventCancel--;
            if (preventCancel == 0)
            {
                if (reDoPreventedCancel && hasPreventedCancel)
                {
                    Cancel();
                }
                hasPreventedCancel = false;
            }
        }

        private void DoComplete(object userState)
        {
            DoComplete();            
        }

        public void Sleep(int millisecondsTimeout)
        {
            // Short waits are a single wait. Longer ones are split into 500 ms waits that stop on
            // cancellation or completion; for example, 2000 ms becomes roughly four waits.
            // Subtracting the wrapping TickCount values still gives elapsed time.
            if (millisecondsTimeout <= 500)
            {
                this.WaitDoneInternal(millisecondsTimeout);
            }
            else
            {                
                int startTick = Environment.TickCount;
                while (!IsCancelled && !IsCompleted &&
                       Environment.TickCount - startTick < millisecondsTimeout)
                {
                    this.WaitDoneInternal(500);
                }
            }
        }
		public bool WaitDone()
		{
			return WaitDone(Timeout.Infinite);
		}

        /// <summary>
        /// Waits for it completed.
        /// </summary>
        /// <returns></returns>
        public virtual bool WaitDone(int millisecondsTimeout)
        {
            // Raises Waiting, then waits. False covers a timeout, failure or cancellation alike.
            OnWaiting(EventArgs.Empty);
            return this.WaitDoneInternal(millisecondsTimeout);
        }

        public object WaitResult(int millisecondsTimeout)
        {
            // Yields Result only on successful completion; otherwise null.
            if (WaitDone(millisecondsTimeout))
            {
                return Result;
            }
            return null;
        }

        private bool WaitDoneInternal(int millisecondsTimeout)
        {
            WaitHandle wh = null;
            lock (this.invokeSyncObject)
            {
                // The handle is taken under the lock so completion cannot slip between the check
                // and its creation. A cancelled task that is still running returns at once without
                // waiting.
                if (!IsCompleted && !IsCancelled)
                {
                    wh = AsyncWaitHandle;
                }
            }

            // WaitOne runs outside the lock so that DoComplete can take it to set the event.
            if (wh != null)
                wh.WaitOne(millisecondsTimeout, false);

            return IsSuccessCompleted;
        }

        /// <summary>
        /// Called when [process canceling].
        /// </summary>
        [OneWay]
        protected virtual void OnCanceling(EventArgs e)
        {
            DelegateHelper.Call(ref this.Canceling, this, e);
        }

        /// <summary>
        /// Called when the task state changes.
        /// </summary>
        [OneWay]
        protected virtual void OnStateChanged(EventArgs e)
        {
            DelegateHelper.Call(ref this.stateChanged, this, e);
        }

        /// <summary>
        /// Reports the progress.
        /// </summary>
        /// <param name="e">The progress event data.</param>
		public void ReportProgress(IProgressChangedEventArgs e)
		{
			OnProgress(e);
		}

		public void OnProgress(int percent)
		{
			OnProgress(percent, this.userState);
		}

		public void OnProgress(int percent, object userState)
		{
			// Only the upper end is clamped: 130 becomes 100, while negative values pass through.
			percent = Math.Min(percent, 100);
			CancelableProgressChangedEventArgs e = new CancelableProgressChangedEventArgs(percent, userState);

			OnProgress(e);

			// A handler may set Cancel on the arguments. The task is cancelled after all handlers
			// have run.
			if (e.Cancel)
			{
				Cancel();
			}
		}

        /// <summary>
        /// Raises the <see cref="E:ProgressChanged"/> event.
        /// </summary>
        /// <param name="e">The progress event data.</param>
        [OneWay]
        protected virtual void OnProgress(IProgressChangedEventArgs e)
        {
            // Recorded before the handlers run. ReportProgress passes the caller's arguments here
            // without clamping.
            this.lastPercent = e.ProgressPercentage;
            
            // The local copy keeps a concurrent removal from turning the field null between the
            // test and the call. Handler exceptions reach the caller.
            IProgressChangedEventHandler handler = this.progressChanged;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        /// <summary>
        /// Invokes each subscriber on its own. One that throws COMException, InvalidCastException
        /// or TargetInvocationException is removed from the referenced field so it is not called
        /// again; other exceptions propagate and skip the remaining subscribers.
        /// </summary>
        public static void CallEventHandler(ref IProgressChangedEventHandler This, object sender, IProgressChangedEventArgs e)
        {
            if (This != null)
            {
                Delegate[] delegates = This.GetInvocationList();
                foreach (Delegate callback in delegates)
                {
                    try
                    {
                        ((IProgressChangedEventHandler)callback)(sender, e);
                    }
                    catch (System.Runtime.InteropServices.COMException)
                    {
                        This = (IProgressChangedEventHandler)Delegate.Remove(This, callback);
                    }
                    catch (System.InvalidCastException)
                    {
                        This = (IProgressChangedEventHandler)Delegate.Remove(This, callback);
                    }
                    catch (System.Reflection.TargetInvocationException)
                    {
                        This = (IProgressChangedEventHandler)Delegate.Remove(This, callback);
                    }
                }
            }
        }

        /// <summary>
        /// Same per-subscriber call and removal as the progress overload, for completion handlers.
        /// </summary>
        public static void CallEventHandler(ref AsyncTaskCompletedEventHandler This, object sender, AsyncTaskCompletedEventArgs e)
        {
            if (This != null)
            {
                Delegate[] delegates = This.GetInvocationList();
                foreach (Delegate callback in delegates)
                {
                    try
                    {
                        ((AsyncTaskCompletedEventHandler)callback)(sender, e);
                    }
                    catch (System.Runtime.InteropServices.COMException)
                    {
                        This = (AsyncTaskCompletedEventHandler)Delegate.Remove(This, callback);
                    }
                    catch (System.InvalidCastException)
                    {
                        This = (AsyncTaskCompletedEventHandler)Delegate.Remove(This, callback);
                    }
                    catch (System.Reflection.TargetInvocationException)
                    {
                        This = (AsyncTaskCompletedEventHandler)Delegate.Remove(This, callback);
                    }
                }
            }
        }
		/// <summary>
		/// Called when [process completed].
		/// </summary>
		[OneWay]
		protected virtual void OnCompleted(AsyncTaskCompletedEventArgs e)
		{
            try
            {
                // Exceptions from handlers are only traced. A throwing completed handler does not
                // stop FireCompletedCallbacks from running.
                AsyncTaskCompletedEventHandler handler = this.completed;
                if (handler != null)
                {
                    handler(this, e);
                }
            }
            catch (Exception ex)
            {
                Trace.WriteLine(ex, "BaseAsyncTask.Completed Error");
            }
            try
            {
                FireCompletedCallbacks();
            }
            catch (Exception ex)
            {
                Trace.WriteLine(ex, "BaseAsyncTask.Completed Error");
            }
		}

        /// <summary>
        /// Called when a caller starts waiting for the task.
        /// </summary>
        [OneWay]
        protected virtual void OnWaiting(EventArgs e)
        {
            DelegateHelper.Call(ref this.Waiting, this, e);
        }

        protected virtual void OnHandleCompletedEvent(AsyncTaskCompletedEventHandler e)
        {
        }

		/// <summary>
		/// Fires the completed event.
		/// </summary>
		public void FireCompleted(bool isSuccess)
		{
			// Goes through the IsSuccess setter, so false keeps a Cancelled status.
			DoComplete(isSuccess);
		}

		/// <summary>
		/// Fires the completed event.
		/// </summary>
		public void FireCompleted(Exception exception)
		{
			// Marks failure and takes the error text from the exception; a null exception leaves
			// the text and clears Error.
			DoComplete(false, exception);
		}

		public void FireCompleted(AsyncTaskCompletedEventArgs e)
		{
			//set saved info into members
			if (isCompleted == false)
			{				
                // Copied only while not yet completed. The CompletedStatus setter also flags a
                // Cancelled result; DoComplete repeats the completion check under the lock.
                this.CompletedStatus = e.Status;
                this.error = e.Error;
                this.errorCode = e.ErrorCode;
				this.errorText = e.ErrorText;

                DoComplete();
			}
		}

        protected void DoComplete(bool isSucceed)
        {
            this.IsSuccess = isSucceed;
            DoComplete();
        }

		/// <summary>
		/// Sets the task completed event.
		/// </summary>
        protected void DoComplete(bool isSucceed, Exception exception)
		{
            this.IsSuccess = isSucceed;
			if (exception != null)
			{
				this.ErrorText = exception.Message;
			}
			// Error is replaced even by null, while ErrorText changes only for a non-null
			// exception.
			this.error = exception;
			DoComplete();
		}

        protected void DoComplete(AsyncTaskCompletedEventArgs e)
		{
            bool wasCompleted;
			// avoid duplicate manualReset.Set() call
            lock (this.invokeSyncObject)
            {
                // Exactly one caller sees wasCompleted false and raises OnCompleted; later calls
                // only signal the handle again.
                wasCompleted = this.IsCompleted;
                this.isCompleted = true;
            }
			if (wasCompleted == false)
			{                    
                OnCompleted(e);                    
			}
			
            // Setting under the lock pairs with AsyncWaitHandle: either the event exists and is
            // set here, or it is created later already signalled. Waiters wake only after the
            // completion handlers ran.
            lock (this.invokeSyncObject)
            {
                if (this.resetEvent != null)
                {
                    this.resetEvent.Set();
                }
            }
		}

		protected void DoComplete()
		{
			DoComplete(GetCompletedEventArgs(this.status));
		}

		public AsyncTaskCompletedEventArgs GetCompletedEventArgs()
		{
			return GetCompletedEventArgs(this.CompletedStatus);
		}

		public AsyncTaskCompletedEventArgs GetCompletedEventArgs(bool isSucceed)
		{
			// Cancellation wins, then success, then the current status. For example, cancelled
			// with isSucceed true gives Cancelled; not cancelled with isSucceed false and status
			// Failed gives Failed.
			TaskCompletedStatus status = isCancelled ? TaskCompletedStatus.Cancelled: 
				isSucceed ? TaskCompletedStatus.Success: this.CompletedStatus;

			return GetCompletedEventArgs(status);
		}

		public AsyncTaskCompletedEventArgs GetCompletedEventArgs(TaskCompletedStatus status)
		{
			// Result stays null if reading it throws.
			object result = null;
			try
			{
				result = this.Result;
			}
			catch (Exception ex)
			{
				Trace.WriteLine(ex, "BaseAsyncTask.Get Result Error");

				// do not change status when fail
				this.errorText = ex.Message;
				this.error = ex;
			}
			// The arguments carry the task itself and the task's own user state.
			return new CAsyncTaskCompletedEventArgs(this, this.userState,
					result,
					status,					
					this.errorCode,
					this.errorText,
					this.error);
		}
		
		public void AddCompleteEvent(AsyncTaskCompletedEventHandler completed, object userState)
        {
            if (completed != null)
            {
                bool late;
                lock (invokeSyncObject)
                {
                    late = this.isCompleted;
                    // Duplicates are ignored, keeping the first user state.
                    if (!late && !completedCallbacks.ContainsKey(completed))
                    {
                        completedCallbacks.Add(completed, userState);
                    }
                }
               
                // As with the Completed event, a callback added after completion is called
                // asynchronously instead, so it runs once even if completion races with this call.
                if (late)
                {
                    // Result and the status are read on the calling thread; only the call itself
                    // runs on the thread pool.
                    completed.BeginInvoke(this, new CAsyncTaskCompletedEventArgs(this, userState, Result,
                        this.CompletedStatus,
                        this.errorCode,
                        this.errorText,
                        this.error), null, null);
                }
                OnHandleCompletedEvent(completed);
            }
        }

        public void RemoveCompleteEvent(AsyncTaskCompletedEventHandler completed)
        {
            lock(invokeSyncObject)
            {
                if(completed != null)
                {
                    // Removing has no effect on a snapshot that FireCompletedCallbacks has already
                    // taken.
                    completedCallbacks.Remove(completed);
                }
            }
		}

        /// <summary>
        /// Fires the complete event's callbacks.
        /// </summary>
        public void FireCompletedCallbacks()
        {
            //maybe when the completed invoked, other callback will remove from it.
            Dictionary<AsyncTaskCompletedEventHandler, object> tmpCallbacks;
            lock(invokeSyncObject)
            {
                // Callbacks run outside the lock on this copy, so a callback can add or remove
                // entries while it runs.
                tmpCallbacks = new Dictionary<AsyncTaskCompletedEventHandler, object>(completedCallbacks);
            }
            foreach (KeyValuePair<AsyncTaskCompletedEventHandler, object> callback in tmpCallbacks)
            {                
                if (callback.Key != null)
                {                
                    // Each callback gets its own arguments with its own user state. An exception
                    // stops the remaining callbacks; OnCompleted catches and traces it.
                    callback.Key(this, new CAsyncTaskCompletedEventArgs(this, callback.Value, Result,
                        this.CompletedStatus,
                        this.errorCode,
                        this.errorText,
                        this.error));
                }
            }            
        }
        #endregion
    }
}
