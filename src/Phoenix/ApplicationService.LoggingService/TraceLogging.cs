/*
 * Sends errors and warnings to System.Diagnostics.Trace; the error format and arguments reach
 * TraceError unchanged, so composite formatting rules apply.
 */
using System.Diagnostics;

namespace Galmeria.Phoenix.ApplicationService.LoggingService
{
    public class TraceLogging : ILogging
    {
        public void Error(string format, params object[] args)
        {
            Trace.TraceError(format, args);
        }

        public void Warn(string message)
        {
            Trace.TraceWarning(message);
        }
    }
}
