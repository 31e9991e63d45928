/*
 * Writes a plain message, a nested exception and a message sent through ServiceLoggerAncestor into
 * the one static ServiceLogger log file. It then reads that file back and checks that each text is
 * there. The log must be initialized and emptied first, and it is emptied again at the end.
 */
using System;
using System.IO;
using PELRIMEX.Common.Interface.Services;
using PELRIMEX.Core.Services;
using Xunit;

namespace PELRIMEX.Tests.Common
{
    /// <summary>
    /// Tests in the same xUnit collection run one after another, so they cannot race on the shared
    /// log file.
    /// </summary>
    [Collection("ServiceLogger")]
    public class ServiceLoggerTests
    {
        private static string ReadLog()
        {
            using (var objReader = new StreamReader(ServiceLogger.Logger.GetLogFile()))
                return objReader.ReadToEnd();
        }

        [Fact]
        public void WritesMessagesErrorsAndCoreMessages()
        {
            ServiceLogger.Initialize();
            ServiceLogger.Logger.CleanLogFile();

            ServiceLogger.LogMessage("palette opened");
            // The inner IOException's text is asserted below, so the log must include inner
            // exceptions as well as the outer one.
            ServiceLogger.LogError(new InvalidOperationException("outer failure", new IOException("disk gone")));
            ServiceLoggerAncestor.TryLogMessage("core speaks");

            string sLog = ReadLog();
            Assert.Contains("palette opened", sLog);
            Assert.Contains("System.InvalidOperationException", sLog);
            Assert.Contains("outer failure", sLog);
            Assert.Contains("disk gone", sLog);
            Assert.Contains("core speaks", sLog);

            ServiceLogger.Logger.CleanLogFile();
            Assert.Equal(string.Empty, ReadLog());
        }
    }
}
