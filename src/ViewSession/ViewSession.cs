/*
 * Starts and ends a Sentry session on the global SDK; both record nothing unless SentrySdk is
 * initialized.
 */
using Sentry;

namespace Awesome.Iiko.ViewSession
{
    public static class ViewSession
    {
        public static void Initialize()
        {
            SentrySdk.StartSession();
        }

        public static void Shutdown()
        {
            SentrySdk.EndSession();
        }
    }
}
