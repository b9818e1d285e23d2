// Stand-in for the host's plugin API (Resto.Front.Api): only what the plug-in calls. The host program
// is not rebuilt; this checks no licence and holds no key.
using System;

namespace Resto.Front.Api.Attributes
{
    public sealed class PluginLicenseModuleIdAttribute : Attribute
    {
        public PluginLicenseModuleIdAttribute(int moduleId)
        {
        }
    }
}

namespace Resto.Front.Api.Attributes.JetBrains
{
    public sealed class UsedImplicitlyAttribute : Attribute
    {
    }
}

namespace Resto.Front.Api
{
    public interface IFrontPlugin : IDisposable
    {
    }

    public interface ILog
    {
        void Info(string message);
        void Warn(string message);
        void Error(string message, Exception exception);
    }

    public sealed class ConsoleLog : ILog
    {
        public void Info(string message) => Console.WriteLine("INFO  " + message);
        public void Warn(string message) => Console.WriteLine("WARN  " + message);
        public void Error(string message, Exception exception) => Console.WriteLine("ERROR " + message + " " + exception);
    }

    public sealed class Terminal
    {
        public Guid Id { get; } = Guid.NewGuid();
        public string Name { get; set; }
    }

    public sealed class Restaurant
    {
        public string CompanyName { get; set; }
        public Guid DepartmentId { get; } = Guid.NewGuid();
    }

    public sealed class OperationService
    {
        public Terminal Terminal { get; set; }
        public Restaurant Restaurant { get; set; }

        public Terminal GetHostTerminal() => Terminal;

        public Restaurant GetHostRestaurant() => Restaurant;
    }

    public static class PluginContext
    {
        public static ILog Log { get; set; } = new ConsoleLog();
        public static OperationService Operations { get; set; }
    }
}
