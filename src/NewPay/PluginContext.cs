/*
 * Builds NewPay's logger with SourceContext NewPay; configure Serilog's global logger before
 * Initialize, as ForContext binds whichever logger is current then.
 */
using Serilog;
using Serilog.Core;

namespace Plugin.NewPay
{
    public static class PluginContext
    {
        public static ILogger Log { get; private set; }

        public static void Initialize()
        {
            Log = Serilog.Log.ForContext(Constants.SourceContextPropertyName, "NewPay");
            Log.Information("NewPay is initialized");
        }
    }
}
