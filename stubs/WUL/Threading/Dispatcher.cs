// Stand-in for WUL's Dispatcher (WUL skin UI library): runs delegates on the thread that
// created it, through a hidden control made on that thread.
using System;
using System.Threading;
using System.Windows.Forms;

namespace WUL.Threading
{
    public enum DispatcherPriority
    {
        Normal
    }

    public class Dispatcher
    {
        [ThreadStatic]
        private static Dispatcher current;

        private readonly Thread thread = Thread.CurrentThread;
        private readonly Control control = new Control();

        private Dispatcher()
        {
            control.CreateControl();
        }

        /// <summary>The calling thread's dispatcher.</summary>
        public static Dispatcher CurrentDispatcher
        {
            get { return current ?? (current = new Dispatcher()); }
        }

        /// <summary>Runs the delegate on the dispatcher's thread and waits for it.</summary>
        public object Invoke(DispatcherPriority priority, Delegate method, params object[] args)
        {
            return Thread.CurrentThread == thread ? method.DynamicInvoke(args) : control.Invoke(method, args);
        }
    }
}
