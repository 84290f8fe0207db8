/*
 * Subscribes itself to the connection point that a container offers for IAsyncTaskHandlers, and
 * re-raises each incoming callback as an ordinary .NET event. Calls come in through the explicit
 * IAsyncTaskHandlers methods and pass to the matching On method, then to the event's subscribers.
 * On the way, a managed sender is replaced by the container. Dispose or the finalizer undoes the
 * subscription made in the constructor, using the stored cookie, and releases the connection
 * point.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.ConstrainedExecution;
using System.Runtime.InteropServices.ComTypes;
using System.Runtime.Remoting.Messaging; // OneWay
using Syromex.UpgradeWrap.Helpers;

namespace Syromex.UpgradeWrap.Tasks
{
    class AsyncTaskEventProvider : IAsyncTaskEvents, IAsyncTaskHandlers, IDisposable
    {
        /// <summary>
        /// Token returned by Advise; Dispose passes it to Unadvise to end this subscription.
        /// </summary>
        int cookie;
        IConnectionPoint connectionPoint;
        /// <summary>
        /// Kept after construction so the On methods can pass it on as the sender.
        /// </summary>
        IConnectionPointContainer connectionPointContainer;

        public AsyncTaskEventProvider(IConnectionPointContainer container)
        {
            InProcComObjectHelper.HandleQueryInterface(this, typeof(IAsyncTaskHandlers));

            connectionPointContainer = container;
            Guid connectionPointGuid = typeof(IAsyncTaskHandlers).GUID;

            // The lookup uses the GUID of IAsyncTaskHandlers, so only that connection point's
            // callbacks reach this object.
            connectionPointContainer.FindConnectionPoint(ref connectionPointGuid, out connectionPoint);

            // A COM container receives the sink as an object made from this class's
            // IAsyncTaskHandlers interface pointer; a managed container is advised with this
            // directly.
            if (System.Runtime.InteropServices.Marshal.IsComObject(container))
            {
                IntPtr ptr = System.Runtime.InteropServices.Marshal.GetComInterfaceForObject(this, typeof(IAsyncTaskHandlers));
                object obj = System.Runtime.InteropServices.Marshal.GetObjectForIUnknown(ptr);

                // If no connection point was found or no object was made, no subscription happens
                // and cookie stays 0.
                if (connectionPoint != null && obj != null)
                {                    
                    connectionPoint.Advise(obj, out cookie);
                }

                // Releases the reference that GetComInterfaceForObject added to ptr; the object
                // made from it holds its own.
                System.Runtime.InteropServices.Marshal.Release(ptr);
            }
            else
            {
                connectionPoint.Advise(this, out cookie);
            }
        }

        /// <summary>
        /// Runs the same cleanup as Dispose for an object that was never disposed.
        /// </summary>
        ~AsyncTaskEventProvider()
        {
            Dispose(false);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected void Dispose(bool disposing)
        {
            // The lock keeps Dispose calls from running together, and connectionPoint is set to
            // null after Unadvise, so a second call does nothing. An exception from Unadvise or
            // the release is swallowed and leaves connectionPoint set.
            lock (this)
            {
                try
                {
                    if (connectionPoint != null)
                    {
                        connectionPoint.Unadvise(cookie);
                        if (System.Runtime.InteropServices.Marshal.IsComObject(connectionPoint))
                        {
                            // ReleaseComObject applies only to a runtime callable wrapper, hence
                            // the IsComObject check.
                            System.Runtime.InteropServices.Marshal.ReleaseComObject(connectionPoint);
                        }
                        connectionPoint = null;
                    }
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// Each explicit interface method only forwards to its On method.
        /// </summary>
        void IAsyncTaskHandlers.ProgressChanged(object sender, IProgressChangedEventArgs e)
        {
            OnProgressChanged(sender, e);
        }

        void IAsyncTaskHandlers.Completed(object sender, AsyncTaskCompletedEventArgs e)
        {
            OnCompleted(sender, e);
        }

        void IAsyncTaskHandlers.StateChanged(object sender, EventArgs e)
        {
            OnStateChanged(sender, e);
        }

        void IAsyncTaskHandlers.Canceling(object sender, EventArgs e)
        {
            OnCanceling(sender, e);
        }

        /// <summary>
        /// OneWay marks the call as one-way for .NET Remoting, so a remoted caller does not wait
        /// for it or see its exceptions.
        /// </summary>
        [OneWay]
        protected void OnProgressChanged(object sender, IProgressChangedEventArgs e)
        {
            // With no subscribers nothing happens. A sender that is not a COM object is replaced
            // by the container, and a COM sender passes through unchanged.
            if (ProgressChanged != null)
            {
                if (!System.Runtime.InteropServices.Marshal.IsComObject(sender))
                {
                    sender = connectionPointContainer;
                }

                ProgressChanged(sender, e);
            }
        }

        [OneWay]
        protected void OnCompleted(object sender, AsyncTaskCompletedEventArgs e)
        {
            // Same pattern as OnProgressChanged: no call without subscribers, and a managed sender
            // becomes the container.
            if (Completed != null)
            {
                if (!System.Runtime.InteropServices.Marshal.IsComObject(sender))
                {
                    sender = connectionPointContainer;
                }

                Completed(sender, e);
            }
        }

        [OneWay]
        protected void OnStateChanged(object sender, EventArgs e)
        {
            if (StateChanged != null)
            {
                if (!System.Runtime.InteropServices.Marshal.IsComObject(sender))
                {
                    sender = connectionPointContainer;
                }

                StateChanged(sender, e);
            }
        }

        [OneWay]
        protected void OnCanceling(object sender, EventArgs e)
        {
            // Same sender rule as the other On methods.
            if (Canceling != null)
            {
                if (!System.Runtime.InteropServices.Marshal.IsComObject(sender))
                {
                    sender = connectionPointContainer;
                }

                Canceling(sender, e);
            }
        }

        /// <summary>
        /// Raised only from the On methods above, each of which fires one of these events.
        /// </summary>
        public event IProgressChangedEventHandler ProgressChanged;
        public event AsyncTaskCompletedEventHandler Completed;
        public event EventHandler Canceling;
        public event EventHandler StateChanged;
    }
}
