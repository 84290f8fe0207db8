using System;

namespace Syromex.UpgradeWrap.Helpers
{
    internal static class DelegateHelper
    {
        /// <summary>
        /// The EventHandler twin of BaseAsyncTask.CallEventHandler: each handler is called on its
        /// own, and one that throws a COM, cast or reflection-invocation error is dropped.
        /// </summary>
        public static void Call(ref EventHandler This, object sender, EventArgs e)
        {
            if (This != null)
            {
                foreach (Delegate callback in This.GetInvocationList())
                {
                    try
                    {
                        ((EventHandler)callback)(sender, e);
                    }
                    catch (System.Runtime.InteropServices.COMException)
                    {
                        This = (EventHandler)Delegate.Remove(This, callback);
                    }
                    catch (System.InvalidCastException)
                    {
                        This = (EventHandler)Delegate.Remove(This, callback);
                    }
                    catch (System.Reflection.TargetInvocationException)
                    {
                        This = (EventHandler)Delegate.Remove(This, callback);
                    }
                }
            }
        }
    }
}
