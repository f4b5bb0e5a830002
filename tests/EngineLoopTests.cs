using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// What the game relies on from the stand-in engine's frame loop and log: Print's main-thread
    /// queue, LogManager's HTML log and ExceptionManager's error file.
    /// </summary>
    public class EngineLoopTests
    {
        /// <summary>
        /// Collects the log lines raised through Application.logMessageReceivedThreaded while alive.
        /// </summary>
        private sealed class LogCapture : IDisposable
        {
            /// <summary>
            /// Locked on every access because the threaded log event can be raised from any thread
            /// while a test reads the list.
            /// </summary>
            private readonly List<string> m_Lines = new List<string>();

            public LogCapture()
            {
                // Subscribing to the static event here pairs with the removal in Dispose; without
                // that, the capture would keep collecting lines from later tests.
                Application.logMessageReceivedThreaded += OnLog;
            }

            public bool Has(string _Text)
            {
                lock (m_Lines)
                {
                    return m_Lines.Exists(_Line => _Line.Contains(_Text));
                }
            }

            private void OnLog(string _Condition, string _StackTrace, LogType _Type)
            {
                lock (m_Lines)
                {
                    // Only the message text is kept; the stack trace and type are ignored, so Has
                    // matches on message content alone.
                    m_Lines.Add(_Condition);
                }
            }

            public void Dispose()
            {
                Application.logMessageReceivedThreaded -= OnLog;
            }
        }

        [Fact]
        public void PrintQueuesBackgroundThreadLogsUntilTheFrameFlushesThem()
        {
            string marker = "background-" + Guid.NewGuid();
            bool wasEnabled = Print.Enabled;
            Print.Enabled = true;
            try
            {
                Print.Initialize();
                using (LogCapture log = new LogCapture())
                {
                    Thread worker = new Thread(() => Print.Log(marker));
                    worker.Start();
                    // Joining makes sure Print.Log has returned before the check, so a missing
                    // line means it was queued, not still being written.
                    worker.Join();
                    Assert.False(log.Has(marker));
                    // One frame flushes the queue on the main thread, which raises the log event.
                    PlayerLoop.Frame();
                    Assert.True(log.Has(marker));
                }
            }
            finally
            {
                Print.Enabled = wasEnabled;
            }
        }

        [Fact]
        public void EnabledLoggingWritesEveryLineToAnHtmlFileInTheCache()
        {
            // The first scene's LogManager, switched on as the start does with ENABLE_LOGGING.
            string marker = "html-" + Guid.NewGuid();
            // Print.Enabled is saved because enabling logging changes it, and it is put back in
            // finally.
            bool wasEnabled = Print.Enabled;
            GameObject log = new GameObject("LogManager");
            log.AddComponent<LogManager>();
            try
            {
                // SendMessage calls the component's EnableLogging method by name.
                log.SendMessage("EnableLogging");
                Print.Log(marker);
            }
            finally
            {
                UnityEngine.Object.DestroyImmediate(log);
                Print.Enabled = wasEnabled;
            }
            // The newest Log-*.html by write time is taken, since earlier runs can leave older
            // files; Last throws if no file was written.
            string file = new System.IO.DirectoryInfo(Application.temporaryCachePath).GetFiles("Log-*.html")
                .OrderBy(_File => _File.LastWriteTimeUtc).Last().FullName;
            string text = System.IO.File.ReadAllText(file);
            Assert.Contains(marker, text);
            // The file is read after the LogManager is destroyed, and by then it must end with the
            // closing tags.
            Assert.EndsWith("</body></html>", text.TrimEnd());
            System.IO.File.Delete(file);
        }

        [Fact]
        public void TheLastErrorIsKeptInTheExceptionFile()
        {
            // What the next start uploads.
            ExceptionManager.Init();
            // Init must run before any logging for errors to reach the file.
            string file = System.IO.Path.Combine(Application.temporaryCachePath, "Exception.log");
            string marker = "error-" + Guid.NewGuid();
            Debug.LogError(marker);
            Debug.Log("plain line " + marker);
            Assert.Contains(marker, System.IO.File.ReadAllText(file));
            // A plain Debug.Log line is not copied; only errors and exceptions are.
            Assert.DoesNotContain("plain line", System.IO.File.ReadAllText(file));
            Debug.LogException(new InvalidOperationException("second " + marker));
            Assert.Contains("second " + marker, System.IO.File.ReadAllText(file));
            System.IO.File.Delete(file);
        }
    }
}
