/*
 * Defines two logging operations: formatted errors and plain warnings.
 */
namespace Galmeria.Phoenix.ApplicationService.LoggingService
{
    public interface ILogging
    {
        void Error(string format, params object[] args);

        void Warn(string message);
    }
}
