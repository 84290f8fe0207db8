/*
 * Implements IAsyncResult with a wait handle that is created only when first asked for. Completion
 * lives in isCompleted, which derived code sets under invokeSyncObject. The same lock guards
 * creation of the ManualResetEvent, so a handle made after completion starts out signalled and a
 * waiter never blocks on a finished task. Dispose closes the event.
 */
namespace Syromex.UpgradeWrap.Tasks {
    using System;
    using System.Threading;

    public class AsyncResult : MarshalByRefObject, IAsyncResult, IDisposable 
    {
        /// <summary>
        /// Null until AsyncWaitHandle is first read, and null again after Dispose.
        /// </summary>
        internal ManualResetEvent resetEvent;
		internal bool isCompleted;
        protected bool synchronous;
        protected object userState;
        /// <summary>
        /// Lock shared with derived tasks for completion and callback lists; it is also exposed as
        /// SyncRoot.
        /// </summary>
        internal object invokeSyncObject = new object();

        public AsyncResult()
        {
        }

        ~AsyncResult() 
        {
            Dispose(false);
        }

        public void Dispose() 
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing) {
                // The field is cleared before Close, so a later read of AsyncWaitHandle builds a
                // new event instead of returning the closed one.
                ManualResetEvent tmp = resetEvent;
                if (tmp != null) {
                    resetEvent = null;
                    tmp.Close();
                }
            }
        }

		#region IAsyncResult Members
        WaitHandle IAsyncResult.AsyncWaitHandle 
        {
            get {
                return AsyncWaitHandle;
            }
        }

        public EventWaitHandle AsyncWaitHandle 
        {
            get 
            {
                // The unlocked test skips the lock once the event exists. The second test, under
                // the lock, ensures only one event is ever created.
                if (resetEvent == null) {
                    lock (invokeSyncObject) {
                        if (resetEvent == null) {
                            resetEvent = new ManualResetEvent(false);
                            if (isCompleted) {
                                resetEvent.Set();
                            }
                        }
                    }
                }

                return resetEvent;
            }
        }

        public bool CompletedSynchronously 
        {
            get 
            {
                // True only once the task has completed and it was run synchronously.
                return (isCompleted && synchronous);
            }
        }

		public bool Synchronous
		{
			get
			{
				return synchronous;
			}
		}

        public bool IsCompleted 
        {
            get {
                return isCompleted;
            }
        }

        public object AsyncState 
        {
            get 
            {
                return userState;
            }
        }

        public object UserState 
        {
            get 
            {
                return userState;
            }
        }

        public object SyncRoot 
        {
            get 
            {
                return invokeSyncObject;
            }
        }
		#endregion
    }
}
