using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// What the game relies on from the stand-in engine's frame loop: Print's main-thread queue,
    /// coroutine waits, Unity's null for destroyed objects, message exceptions, and the device's
    /// SharedPreferences behind AndroidSharedPreferences.
    /// </summary>
    public class EngineLoopTests
    {
        private sealed class Waiter : MonoBehaviour
        {
            public int Step;

            private IEnumerator Start()
            {
                Step = 1;
                yield return new WaitForSeconds(1f);
                Step = 2;
                yield return Inner();
                Step = 4;
            }

            private IEnumerator Inner()
            {
                yield return null;
                Step = 3;
            }
        }

        private sealed class Counter : MonoBehaviour
        {
            public int Updates;
            public List<string> Calls = new List<string>();

            private void OnEnable() { Calls.Add("OnEnable"); }
            private void Update() { Updates++; }
            private void OnDisable() { Calls.Add("OnDisable"); }
            private void OnDestroy() { Calls.Add("OnDestroy"); }
        }

        private sealed class Thrower : MonoBehaviour
        {
            private void Update() { throw new InvalidOperationException("bad component"); }
        }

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

        [Fact]
        public void CoroutineWaitsForSecondsOfGameTimeAndRunsNestedEnumeratorsToTheEnd()
        {
            Waiter waiter = new GameObject("Waiter").AddComponent<Waiter>();
            PlayerLoop.Frame(0.6f);
            Assert.Equal(1, waiter.Step);
            PlayerLoop.Frame(0.6f);
            Assert.Equal(1, waiter.Step);
            PlayerLoop.Frame(0.6f);
            Assert.Equal(2, waiter.Step);
            PlayerLoop.Frame(0.1f);
            Assert.Equal(4, waiter.Step);
            UnityEngine.Object.DestroyImmediate(waiter.gameObject);
        }

        [Fact]
        public void DestroyedObjectEqualsNullOnlyAfterTheFrameAndGetsDisableAndDestroy()
        {
            GameObject go = new GameObject("Doomed");
            Counter counter = go.AddComponent<Counter>();
            PlayerLoop.Frame();
            Assert.Equal(1, counter.Updates);

            go.SetActive(false);
            PlayerLoop.Frame();
            Assert.Equal(1, counter.Updates);
            go.SetActive(true);

            UnityEngine.Object.Destroy(go);
            Assert.True(go != null);
            PlayerLoop.Frame();
            Assert.True(go == null);
            Assert.True(counter == null);
            Assert.False(counter);
            Assert.Equal(new[] { "OnEnable", "OnDisable", "OnEnable", "OnDisable", "OnDestroy" }, counter.Calls);
            Assert.DoesNotContain(UnityEngine.Object.FindObjectsOfType<Counter>(), _Found => ReferenceEquals(_Found, counter));
        }

        [Fact]
        public void ExceptionInAMessageIsLoggedAndTheOtherComponentsStillUpdate()
        {
            GameObject go = new GameObject("Mixed");
            go.AddComponent<Thrower>();
            Counter counter = go.AddComponent<Counter>();
            using (LogCapture log = new LogCapture())
            {
                PlayerLoop.Frame();
                Assert.True(log.Has("bad component"));
            }
            Assert.Equal(1, counter.Updates);
            UnityEngine.Object.DestroyImmediate(go);
        }

        [Fact]
        public void SharedPreferencesKeepCommittedValuesAndRejectAnotherType()
        {
            string name = "engine-test-" + Guid.NewGuid().ToString("N");
            AndroidJavaObject editor = HWUtils.GetSharedPreferences(name).Call<AndroidJavaObject>("edit");
            editor.Call<AndroidJavaObject>("putInt", "count", 5);
            AndroidSharedPreferences prefs = new AndroidSharedPreferences(name);
            Assert.False(prefs.ContainsKey("count"));
            Assert.True(editor.Call<bool>("commit"));

            Assert.Equal(5, prefs.GetInt("count", 0));
            Assert.Equal("none", prefs.GetString("missing", "none"));
            Assert.ThrowsAny<Exception>(() => prefs.GetBoolean("count", false));
            prefs.RemoveKey("count");
            Assert.False(new AndroidSharedPreferences(name).ContainsKey("count"));
        }
    }
}
