// Stand-in for the shared framework's SerilogHelper (Pelvirio.ApplicationFramework), which no
// registry serves: NAFLogger is a Serilog logger that writes each step to the console.
using Serilog;

namespace Pelvirio.ApplicationFramework.Shared.Helpers
{
    /// <summary>
    /// Holds the application's logger.
    /// </summary>
    public static class SerilogHelper
    {
        public static ILogger NAFLogger { get; } = new LoggerConfiguration().WriteTo.Console().CreateLogger();
    }
}
