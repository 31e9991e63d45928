/*
 * Checks a file logger against a fresh temporary file in each test. Messages and errors are
 * written with a timestamp and read back through the logger, and a step dump is numbered under one
 * header. The file can be emptied and then deleted, and eight parallel writers sharing the second
 * constructor argument must write every line. xUnit builds a new instance for each test, so each
 * test gets its own path and Dispose removes it.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using JaldeFen.Utilities.Logger;
using OblaDex.Core.Utils;
using Xunit;

namespace PELRIMEX.Tests.OblaDex
{
    public class MutexFileLoggerTests : IDisposable
    {
        /// <summary>
        /// The GUID keeps the file empty at the start of each test, which the timestamp check on
        /// the log's first characters relies on.
        /// </summary>
        private readonly string _sFile = Path.Combine(Path.GetTempPath(), "obladex-log-" + Guid.NewGuid().ToString("N") + ".txt");

        /// <summary>
        /// Its ToString is the text the dump is expected to print after each step number.
        /// </summary>
        private class Step : OFCILogStep
        {
            private readonly string _sName;
            public Step(string sName) { _sName = sName; }
            public override string ToString() { return _sName; }
        }

        public void Dispose()
        {
            // File.Delete does nothing for a missing file, so this also works after DeleteLogFile
            // has already removed it.
            File.Delete(_sFile);
        }

        private string ReadBack(MutexFileLogger objLogger)
        {
            using (var objReader = new StreamReader(objLogger.GetLogFile()))
            {
                return objReader.ReadToEnd();
            }
        }

        [Fact]
        public void MessagesAndErrorsAreWrittenAndReadBack()
        {
            var objLogger = new MutexFileLogger(_sFile, Guid.NewGuid().ToString("N"));
            objLogger.LogMessage("upload done");
            objLogger.LogError("E42", new InvalidOperationException("outer", new IOException("disk full")), "while saving");

            string sLog = ReadBack(objLogger);
            // The first 19 characters are the stamp: yyyy/MM/dd is 10, the space 1 and HH:mm:ss 8.
            // The one-minute window allows for a slow run.
            DateTime dtLogged = DateTime.ParseExact(sLog.Substring(0, 19), "yyyy/MM/dd HH:mm:ss", CultureInfo.InvariantCulture);
            Assert.True(Math.Abs((DateTime.Now - dtLogged).TotalMinutes) < 1);
            Assert.Contains(": upload done", sLog);
            // Lines end in \r\n, and the context text follows the start marker on its own line;
            // the inner exception is indented one tab deeper than the outer one.
            Assert.Contains("Error ID - E42\r\nERROR LOG START\r\nwhile saving", sLog);
            Assert.Contains("\tMessage: outer", sLog);
            Assert.Contains("\t\tINNER ERROR START", sLog);
            Assert.Contains("\t\tMessage: disk full", sLog);
        }

        [Fact]
        public void DumpNumbersStepsUnderOneHeaderAndCleanEmptiesTheFile()
        {
            var objLogger = new MutexFileLogger(_sFile, Guid.NewGuid().ToString("N"));
            objLogger.LogDump(new OFCILogStep[] { new Step("login"), new Step("send") });

            string sLog = ReadBack(objLogger);
            // Splitting on the header and skipping the text before the first one leaves one piece
            // per header, so Single means both steps share one header.
            Assert.Single(sLog.Split(new[] { "STEP DUMP" }, StringSplitOptions.None).Skip(1));
            Assert.Contains("\t#1: login\r\n\t#2: send", sLog);

            objLogger.CleanLogFile();
            Assert.Equal(0, new FileInfo(_sFile).Length);
            objLogger.DeleteLogFile();
            Assert.False(File.Exists(_sFile));
        }

        [Fact]
        public void WritersSharingTheIdDoNotCollide()
        {
            string sAppId = Guid.NewGuid().ToString("N");
            Parallel.For(0, 8, i =>
            {
                var objLogger = new MutexFileLogger(_sFile, sAppId);
                for (int j = 0; j < 250; j++)
                {
                    objLogger.LogMessage("writer " + i);
                }
            });

            // 8 writers × 250 messages = 2000 lines; a lost or merged line under concurrent
            // appends would lower the count.
            Assert.Equal(2000, File.ReadAllLines(_sFile).Length);
        }
    }
}
