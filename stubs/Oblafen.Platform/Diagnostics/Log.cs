// Stand-in for the platform's logging (Oblafen.Platform.Core.Diagnostics.Log), not the real platform code.
using System;
using System.Linq;

namespace Oblafen.Platform.Core.Diagnostics.Log
{
    /// <summary>Turns a message name into its text.</summary>
    public delegate string GetStringDelegate(string name);

    /// <summary>Whether a log prefixes its lines with the context of the call being served.</summary>
    public enum LogContextBehavior
    {
        NoLogContext,
        UseLogContext
    }

    public interface ILog
    {
        void Info(GetStringDelegate formatSource, string name);
        void Info(GetStringDelegate formatSource, string name, params object[] args);
        void Fatal(GetStringDelegate formatSource, string name);
        void Fatal(GetStringDelegate formatSource, string name, params object[] args);
        void Debug(object message);
    }

    /// <summary>Hands out logs that write to the console.</summary>
    public static class LogManager
    {
        [ThreadStatic]
        static string _context;

        /// <summary>The context of the call this thread serves, e.g. the base URL of a site.</summary>
        public static string Context
        {
            get { return _context; }
            set { _context = value; }
        }

        public static ILog GetLogger(string name, LogContextBehavior behavior)
        {
            return new ConsoleLog(name, behavior == LogContextBehavior.UseLogContext);
        }

        class ConsoleLog : ILog
        {
            readonly string _name;
            readonly bool _useContext;

            internal ConsoleLog(string name, bool useContext)
            {
                _name = name;
                _useContext = useContext;
            }

            public void Info(GetStringDelegate formatSource, string name) { write("INFO", formatSource(name), null); }

            public void Info(GetStringDelegate formatSource, string name, params object[] args) { write("INFO", formatSource(name), args); }

            public void Fatal(GetStringDelegate formatSource, string name) { write("FATAL", formatSource(name), null); }

            public void Fatal(GetStringDelegate formatSource, string name, params object[] args) { write("FATAL", formatSource(name), args); }

            public void Debug(object message) { write("DEBUG", Convert.ToString(message), null); }

            void write(string level, string text, object[] args)
            {
                var context = _useContext && !string.IsNullOrEmpty(Context) ? " [" + Context + "]" : "";
                if (args != null && args.Length > 0)
                    text += ": " + string.Join(", ", args.Select(a => Convert.ToString(a)));
                Console.WriteLine(_name + " " + level + context + " " + text);
            }
        }
    }
}
