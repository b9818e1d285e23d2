/*
 * Creates the plugin's entry object: the constructor sets up a Serilog logger that writes to
 * Sentry and to the host sink. The logger is tagged with the release constants and with the host
 * terminal and restaurant identity. The constructor then starts ViewSession and passes the shared
 * subscriptions stack to Main.Run. Any startup exception is written to the host log and swallowed,
 * so construction itself never throws. Dispose undoes startup in reverse: it stops Main, pops and
 * disposes each subscription, shuts down ViewSession, and flushes Serilog last.
 */
using Awesome.Iiko.ViewSession;
using Plugin.NewPay;
using Resto.Front.Api;
using Resto.Front.Api.Attributes;
using Resto.Front.Api.Attributes.JetBrains;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using Plugin.Extension;
using Sentry;
using Sentry.Serilog;
using Serilog;
using Serilog.Events;
using PluginContext = Resto.Front.Api.PluginContext;

namespace Plugin
{
    [UsedImplicitly]
    [PluginLicenseModuleId(21016318)]
    public sealed class EntryPoint : IFrontPlugin, IDisposable
    {
        private const string ProjectName = "iiko-fps";
        private const string SourceName = "plugin";
        private const string ReleaseVersion = "0.8.3";
        private const string ReleaseType = "dev";
        private const string SentryDsn = "https://YOUR_SENTRY_PUBLIC_KEY@sentry.example/1";
        private const int MaxBreadCrumbs = 300;
        private const LogEventLevel MinimumBreadcrumbLevel = LogEventLevel.Information;
        private const LogEventLevel MinimumEventLevel = LogEventLevel.Warning;

        /// <summary>
        /// A stack makes Dispose release subscriptions in the reverse order they were pushed by
        /// Main.Run.
        /// </summary>
        private readonly Stack<IDisposable> subscriptions;

        public EntryPoint()
        {
            subscriptions = new Stack<IDisposable>();
            // The logger is built first so that ViewSession and Main log through it, and a failure
            // at any step skips the steps after it.
            try
            {
                InitializeComponents();
                ViewSession.Initialize();
                Main.Run(subscriptions);
                Log.Warning("Start project:{ProjectName}, version:{ReleaseVersion}, env:{ReleaseType}", ProjectName, ReleaseVersion, ReleaseType);
            }
            catch (Exception e)
            {
                // The host log is used here because Serilog may not be configured if
                // InitializeLogger itself threw.
                PluginContext.Log.Error(e.Message, e);
            }
        }

        private void InitializeComponents()
        {
            InitializeLogger();
            NewPay.PluginContext.Initialize();
        }

        private static void InitializeLogger()
        {
            Log.Logger = new LoggerConfiguration()
                .Enrich.WithProperty("ProjectName", ProjectName)
                .Enrich.WithProperty("SourceName", SourceName)
                .Enrich.WithProperty("ReleaseVersion", ReleaseVersion)
                .Enrich.WithProperty("ReleaseType", ReleaseType)
                .WriteTo.Sentry(item =>
                {
                    item.Dsn = SentryDsn;
                    item.SendDefaultPii = true;
                    item.StackTraceMode = StackTraceMode.Enhanced;
                    item.MaxBreadcrumbs = MaxBreadCrumbs;
                    item.Environment = ReleaseType;
                    item.Release = ReleaseVersion;
                    // Information and higher become breadcrumbs, keeping at most 300, while
                    // Warning and higher are sent as events, so the start message above is sent as
                    // an event.
                    item.MinimumBreadcrumbLevel = MinimumBreadcrumbLevel;
                    item.MinimumEventLevel = MinimumEventLevel;
                    item.DefaultTags.Add(nameof(ProjectName), ProjectName);
                    item.DefaultTags.Add(nameof(SourceName), SourceName);
                    item.DefaultTags.Add(nameof(ReleaseVersion), ReleaseVersion);
                    item.DefaultTags.Add(nameof(ReleaseType), ReleaseType);
                    AddIikoTags(item);
                })
                .WriteTo.IikoSink()
                .CreateLogger();

        }
        
        private static void AddIikoTags(SentrySerilogOptions item)
        {
            // The host terminal and restaurant are queried once, while the logger is configured,
            // so these tags stay fixed for the logger's lifetime.
            var terminal = PluginContext.Operations.GetHostTerminal();
            item.DefaultTags.Add("TerminalId", terminal.Id.ToString());
            item.DefaultTags.Add("TerminalName", terminal.Name);
            var restaurant = PluginContext.Operations.GetHostRestaurant();
            item.DefaultTags.Add("CompanyName", restaurant.CompanyName);
            item.DefaultTags.Add("DepartmentId", restaurant.DepartmentId.ToString());
        }

        public void Dispose()
        {
            try
            {
                // InvalidComObjectException is dropped silently while other exceptions are logged,
                // and shutdown continues in both cases.
                Main.Stop();
            }
            catch (InvalidComObjectException) { }
            catch (Exception e)
            {
                PluginContext.Log.Error(e.Message, e);
            }

            while (subscriptions.Any())
            {
                // Each Dispose has its own try, so one failing subscription does not keep the rest
                // from being released.
                try
                {
                    subscriptions.Pop().Dispose();
                }
                catch (InvalidComObjectException) { }
                catch (Exception e)
                {
                    PluginContext.Log.Error(e.Message, e);
                }
            }
            try
            {
                ViewSession.Shutdown();
            }
            catch (Exception e)
            {
                PluginContext.Log.Error(e.Message, e);
            }
            // The flush comes after every other step so that errors logged during shutdown still
            // reach the sinks.
            Log.CloseAndFlush();
            PluginContext.Log.Info("Plugin stopped.");
        }
    }
}
