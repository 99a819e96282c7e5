/*
 * Returns a loggable's logger, falling back to one shared TraceLogging instance whenever its
 * Logging property is null.
 */
namespace Galmeria.Phoenix.ApplicationService.LoggingService
{
    public static class LoggableExtensions
    {
        private static readonly ILogging TraceLogging = new TraceLogging();

        public static ILogging Log(this ILoggable loggable)
        {
            return loggable.Logging ?? TraceLogging;
        }
    }
}
