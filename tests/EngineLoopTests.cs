using System;
using System.Collections.Generic;
using System.Threading;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// What the game relies on from the stand-in engine's frame loop: Print's main-thread queue
    /// (J94).
    /// </summary>
    public class EngineLoopTests
    {
        /// <summary>
        /// Collects the log lines raised through Application.logMessageReceivedThreaded while alive.
        /// </summary>
        private sealed class LogCapture : IDisposable
        {
            private readonly List<string> m_Lines = new List<string>();

            public LogCapture()
            {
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
                    worker.Join();
                    Assert.False(log.Has(marker));
                    PlayerLoop.Frame();
                    Assert.True(log.Has(marker));
                }
            }
            finally
            {
                Print.Enabled = wasEnabled;
            }
        }
    }
}
