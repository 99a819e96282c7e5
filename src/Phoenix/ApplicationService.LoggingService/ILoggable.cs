/*
 * Lets a component carry a replaceable ILogging instance, which may be null.
 */
namespace Galmeria.Phoenix.ApplicationService.LoggingService
{
    public interface ILoggable
    {
        ILogging Logging { get; set; }
    }
}
