// Stand-in for the platform's logging library (NovelLogManagement): one formatted line a call,
// written to standard error.
using System;

namespace NovelLogManagement
{
    public enum Log4NetLevel
    {
        Debug,
        Success,
        Error
    }

    public static class NovelLog
    {
        public static void WriteLog(Log4NetLevel level, string product, string module, string format, params object[] args)
        {
            Console.Error.WriteLine("{0:yyyy-MM-dd HH:mm:ss.fff} [{1}] {2}/{3}: {4}",
                DateTime.Now, level, product, module, string.Format(format, args));
        }
    }
}
