using System;

namespace Syromex.UpgradeWrap.Helpers
{
    internal static class InProcComObjectHelper
    {
        /// <summary>
        /// An in-process object answers a query for an interface by implementing it: returns the
        /// object, or throws InvalidCastException as a failed QueryInterface would.
        /// </summary>
        public static object HandleQueryInterface(object obj, Type interfaceType)
        {
            if (!interfaceType.IsInstanceOfType(obj))
            {
                throw new InvalidCastException(interfaceType.FullName);
            }
            return obj;
        }
    }
}
