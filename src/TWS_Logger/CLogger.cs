using System;
using System.Diagnostics;

namespace TWS_Logger
{
    /// <summary>
    /// Writes through System.Diagnostics.Trace, so the host chooses the listeners.
    /// </summary>
    public static class CLogger
    {
        public static void Error(Exception ex)
        {
            Trace.TraceError(ex.ToString());
        }

        public static void Info(string message)
        {
            Trace.TraceInformation(message);
        }
    }
}
