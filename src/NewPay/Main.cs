/*
 * Writes start and stop lines to the NewPay logger; PluginContext.Initialize must run first, since
 * Log is null until then.
 */
using System;
using System.Collections.Generic;

namespace Plugin.NewPay
{
    public static class Main
    {
        public static void Run(Stack<IDisposable> subscriptions)
        {
            PluginContext.Log.Information("NewPay started");
        }

        public static void Stop()
        {
            PluginContext.Log.Information("NewPay stopped");
        }
    }
}
