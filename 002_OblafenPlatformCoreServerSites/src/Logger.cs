/*
 * Wraps a lazily fetched "AppServer" log for the site classes. Info calls only forward to it.
 * Fatal calls also record a failed AppResponse on the site, and only when the site has none yet,
 * so the first fatal error wins. Every method gets the log through getLogger and does nothing if
 * it comes back null.
 */
using Oblafen.Platform.Core.Diagnostics.Log;
using Oblafen.Platform.Core.Server.ServerTypes;

namespace Oblafen.Platform.Core.Server.Sites
{
    class Logger
    {
        static ILog _logger;
        internal static ILog getLogger()
        {
            // The log is created on first use and cached in the static field for later calls.
            if (_logger == null)
            {
                _logger = LogManager.GetLogger("AppServer", LogContextBehavior.UseLogContext);
            }
            return _logger;
        }

        internal static void logInfo(GetStringDelegate formatSource, string name)
        {
            var log = getLogger();
            if (log == null)
            {
                return;
            }
            log.Info(formatSource, name);
        }

        internal static void logInfo(GetStringDelegate formatSource, string name, params object[] args)
        {
            var log = getLogger();
            if (log == null)
            {
                return;
            }
            log.Info(formatSource, name, args);
        }

        internal static void logFatal(WCFServiceProviderSite site, GetStringDelegate formatSource, string name)
        {
            var log = getLogger();
            if (log == null)
            {
                return;
            }
            log.Fatal(formatSource, name);
            // The response carries the message key name, not the formatted text, and it never
            // overwrites a FatalResponse already set.
            if (site.FatalResponse == null)
            {
                site.FatalResponse = new AppResponse(false, "WCFServiceProviderSite: " + name);
            }
        }

        internal static void logFatal(WCFServiceProviderSite site, GetStringDelegate formatSource, string name, params object[] args)
        {
            var log = getLogger();
            if (log == null)
            {
                return;
            }
            log.Fatal(formatSource, name, args);
            if (site.FatalResponse == null)
            {
                site.FatalResponse = new AppResponse(false, "WCFServiceProviderSite: " + name);
            }
        }
    }
}
