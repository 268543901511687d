/*
 * Static logging helpers over one NLog logger named "Logging". The static constructor sets the
 * "productName" layout variable from the software name, reconfigures existing loggers, then writes
 * a startup line. Log writes at Info and, when a debugger is attached, also to Trace. Exceptions
 * are logged at Info too, using the exception's own message when none is given.
 */
using System;
using System.Diagnostics;
using System.Windows;
using NLog;
using NLog.Layouts;
using Dorleria.NetExam.Common;

namespace Dorleria.IA_Testing
{
    public static class NLoggerWrapper
    {
        private static readonly Logger s_logger = default(Logger);

        static NLoggerWrapper()
        {
            // The variable is set before the logger is fetched and used, so the startup line
            // already sees productName.
            SetupLogger();

            s_logger = LogManager.GetLogger("Logging");
            s_logger.Info("Logger configured");
        }

        public static void Log(string format, params object[] values)
        {
            s_logger.Info(format, values);
            if (Debugger.IsAttached)
            {
                Trace.WriteLine(String.Format(format, values));
            }
        }

        public static void Exception(Exception ex)
        {
            Exception(null, ex);
        }


        public static void Exception(string message, Exception ex)
        {
            s_logger.InfoException(message ?? ex.Message, ex);
        }


        private static void SetupLogger()
        {
            LogManager.Configuration.Variables[ "productName" ] = new SimpleLayout(CommonConfiguration.SoftwareName);
            // Loggers created before this call pick up the changed configuration.
            LogManager.ReconfigExistingLoggers();
        }
    }
}
