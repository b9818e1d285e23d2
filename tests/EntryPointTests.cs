/*
 * Tests load, logging and unload of EntryPoint against the stub host. The class itself serves as
 * host log and, once a test registers it, as Sentry event processor, collecting lines in hostLog
 * and events in events.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Plugin;
using Resto.Front.Api;
using Sentry;
using Sentry.Extensibility;
using Serilog;
using Xunit;

public sealed class EntryPointTests : ILog, ISentryEventProcessor
{
    private readonly List<string> hostLog = new List<string>();
    private readonly List<SentryEvent> events = new List<SentryEvent>();

    public EntryPointTests()
    {
        PluginContext.Log = this;
        PluginContext.Operations = new OperationService { Terminal = new Terminal { Name = "Till 1" }, Restaurant = new Restaurant { CompanyName = "Cafe Ltd" } };
    }

    void ILog.Info(string message) => hostLog.Add("Info " + message);

    void ILog.Warn(string message) => hostLog.Add("Warn " + message);

    void ILog.Error(string message, Exception exception) => hostLog.Add("Error " + message + " " + exception?.GetType().Name);

    SentryEvent ISentryEventProcessor.Process(SentryEvent sentryEvent)
    {
        events.Add(sentryEvent);
        // Returning null makes Sentry drop the event after it is recorded, so nothing leaves the
        // test.
        return null;
    }

    [Fact]
    public void LoadStartsEachPartAndSendsTheStartToSentry()
    {
        using (new EntryPoint())
        {
            Assert.Equal(new[] { "Info NewPay is initialized", "Info NewPay started", "Warn Start project:\"iiko-fps\", version:\"0.8.3\", env:\"dev\"" }, hostLog);
            Assert.NotEqual(SentryId.Empty, SentrySdk.LastEventId);
        }
    }

    [Fact]
    public void LoadFailureGoesToTheHostLog()
    {
        // Terminal and Restaurant stay null, so the test expects load to fail with a
        // NullReferenceException that is caught and logged as the only host line.
        PluginContext.Operations = new OperationService();
        using (new EntryPoint())
        {
            Assert.Equal("Error Object reference not set to an instance of an object. NullReferenceException", Assert.Single(hostLog));
        }
    }

    [Fact]
    public void LoggedEventsReachTheHostLogAndSentryByLevel()
    {
        using (new EntryPoint())
        {
            // The processor is added after load and hostLog is cleared, so only the three lines
            // below are checked.
            SentrySdk.ConfigureScope(scope => scope.AddEventProcessor(this));
            hostLog.Clear();
            var error = new InvalidOperationException();
            Log.Information("paid {Sum}", 5);
            Log.Warning("slow {Ms}", 900);
            Log.Fatal(error, "failed");
            Assert.Equal(new[] { "Info paid 5", "Warn slow 900", "Error failed InvalidOperationException" }, hostLog);
            // Information leaves only a breadcrumb; Warning (level 3) maps to SentryLevel 3 - 1 =
            // 2, Warning, and Fatal (5) to 4, Fatal.
            Assert.Equal(new SentryLevel?[] { SentryLevel.Warning, SentryLevel.Fatal }, events.Select(e => e.Level));
            Assert.Equal("slow 900", events[0].Message.Message);
            Assert.Same(error, events[1].Exception);
            // The warning became an event, not a breadcrumb, so the Information line is the last
            // breadcrumb.
            Assert.Equal("paid 5", events[1].Breadcrumbs.Last().Message);
            Assert.Equal("Till 1", events[1].Tags["TerminalName"]);
        }
    }

    [Fact]
    public void UnloadStopsMainThenClosesSentryAndSaysSo()
    {
        new EntryPoint().Dispose();
        // Skip(3) passes over the three load lines checked in the first test.
        Assert.Equal(new[] { "Info NewPay stopped", "Info Plugin stopped." }, hostLog.Skip(3));
        Assert.False(SentrySdk.IsEnabled);
    }
}
