/*
 * Holds one Cancel flag behind ICancelEventArgs; it starts false with the parameterless
 * constructor, and any holder of the object may change it.
 */
using System;

namespace Syromex.UpgradeWrap.Tasks
{
    [Serializable]
    public class CancelableEventArgs : ICancelEventArgs
    {
        private bool cancel;

        public CancelableEventArgs()
            : this(false)
        {
        }

        public CancelableEventArgs(bool cancel)
        {
            this.cancel = cancel;
        }

        public bool Cancel
        {
            get { return cancel; }
            set { cancel = value; }
        }
    }
}
