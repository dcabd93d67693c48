// Stand-in for the maker's logging library (ElleLix.Diagnostics.Logger), which is not available
// here. It writes the level and the message to standard error, where a user or a test reads them.
using System;

namespace ElleLix.Diagnostics
{
    public static class Logger
    {
        public static void LogError(string message)
        {
            Write("Error", message);
        }

        public static void LogWarning(string message)
        {
            Write("Warning", message);
        }

        public static void LogTrace(string message)
        {
            Write("Trace", message);
        }

        private static void Write(string level, string message)
        {
            Console.Error.WriteLine("[" + level + "] " + message);
        }
    }
}
