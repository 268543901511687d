using System.IO;
using System.Linq;
using Dorleria.IA_Testing;
using Dorleria.NetExam.Common;
using NLog;
using NLog.Targets;
using Xunit;

namespace Dorleria.Tests.Startup
{
    /// <summary>
    /// The program's first step at start writes a line through its NLoggerWrapper, which takes its
    /// setup from the NLog.config shipped beside the program; the test run has the same file beside
    /// it.
    /// </summary>
    public class LoggingTests
    {
        [Fact]
        public void StartLineIsWrittenToTheProductsLogFile()
        {
            NLoggerWrapper.Log("is update exists {0}", false);
            LogManager.Flush();

            var file = LogManager.Configuration.LoggingRules.Single(x => x.NameMatches("Logging"))
                                 .Targets.OfType<FileTarget>().Single()
                                 .FileName.Render(LogEventInfo.CreateNullEvent());
            Assert.Contains(CommonConfiguration.SoftwareName, file);
            using (var reader = new StreamReader(new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.ReadWrite | FileShare.Delete)))
            {
                Assert.Contains("is update exists False", reader.ReadToEnd());
            }
        }
    }
}
