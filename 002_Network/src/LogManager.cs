/*
 * Controls the Print logging switch and, when logging is enabled, copies every Unity log message
 * into an HTML file in the temporary cache folder. Awake initializes Print with output turned off.
 * EnableLogging turns output on and attaches an HtmlLogger to
 * Application.logMessageReceivedThreaded. DisableLogging, also run from OnDisable, detaches the
 * logger and closes its file. The ILogger interface keeps the file writer separate from the no-op
 * NullLogger.
 */
using UnityEngine;
using System;
using System.IO;

public class LogManager : MonoBehaviour
{
    /// <summary>
    /// The timestamp uses a 12-hour clock with an AM/PM designator. HtmlLogger adds the .html
    /// extension.
    /// </summary>
    public static string LogFileName { get { return string.Format("Log-{0:yyyy-MM-dd_hh-mm-ss-tt}", DateTime.Now); } }

    private interface ILogger
    {
        void Init();
        void Destroy();
        void LogHandler(string _LogString, string _StackTrace, LogType _Type);
    }
    
    private class NullLogger : ILogger
    {
        public void Init()
        {
        }
        
        public void Destroy()
        {
        }
        
        public void LogHandler(string _LogString, string _StackTrace, LogType _Type)
        {
        }
    }
    
    /// <summary>
    /// Writes each message as a coloured HTML paragraph followed by its stack trace, and flushes
    /// after every entry so the file stays current. All I/O errors are caught and ignored, so
    /// logging does not throw back into the log callback.
    /// </summary>
    private class HtmlLogger : ILogger
    {
        private TextWriter m_TextWriter;
        
        public void Init()
        {
            try
            {
                string logFile = HWPath.Combine(HWPath.TemporaryCachePath, LogFileName + ".html");
                // File.CreateText overwrites any file with the same name. If creating the file
                // fails, m_TextWriter stays null, which turns LogHandler and Destroy into no-ops.
                m_TextWriter = File.CreateText(logFile);
                m_TextWriter.WriteLine("<html><body bgcolor=\"black\">");
                
                Print.Log("Created log file: " + logFile);
            }
            catch
            {
            }
        }
        
        public void Destroy()
        {
            try
            {
                if (m_TextWriter != null)
                {
                    m_TextWriter.WriteLine("</body></html>");
                    m_TextWriter.Dispose();
                    m_TextWriter = null;
                }
            }
            catch
            {
            }
        }
        
        public void LogHandler(string _LogString, string _StackTrace, LogType _Type)
        {
            try
            {
                if (m_TextWriter != null)
                {
                    string date = DateTime.Now.ToString();
                    // Angle brackets are escaped so that message text is shown as text rather than
                    // read as HTML tags.
                    _LogString = _LogString.Replace("<", "&lt;");
                    _LogString = _LogString.Replace(">", "&gt;");
                    // Errors, asserts and exceptions are shown in red, warnings in yellow, and
                    // plain logs in gray.
                    switch (_Type)
                    {
                        case LogType.Assert:
                        case LogType.Error:
                        case LogType.Exception:
                            m_TextWriter.WriteLine("<p><font color=\"white\">[{0}] </font><font color=\"red\">{1}</font><br>", date, _LogString);
                            m_TextWriter.WriteLine("<font size=\"-1\" color=\"gray\">{0}</font></p>", _StackTrace);
                            break;
                        case LogType.Log:
                            m_TextWriter.WriteLine("<p><font color=\"white\">[{0}] </font><font color=\"gray\">{1}</font><br>", date, _LogString);
                            m_TextWriter.WriteLine("<font size=\"-1\" color=\"gray\">{0}</font></p>", _StackTrace);
                            break;
                        case LogType.Warning:
                            m_TextWriter.WriteLine("<p><font color=\"white\">[{0}] </font><font color=\"yellow\">{1}</font><br>", date, _LogString);
                            m_TextWriter.WriteLine("<font size=\"-1\" color=\"gray\">{0}</font></p>", _StackTrace);
                            break;
                    }
                    
                    m_TextWriter.Flush();
                }
            }
            catch
            {
            }
        }
    }

    private ILogger m_Logger;

    void Awake()
    {
        Print.Initialize();
        Print.Enabled = false;
    }

    void OnDisable()
    {
        DisableLogging();
    }

    /// <summary>
    /// Does nothing if a logger is already attached. Web player builds get no file logger because
    /// they cannot write files, but Print output is still turned on.
    /// </summary>
    void EnableLogging()
    {
        if (m_Logger != null)
        {
            return;
        }
        
        Print.Enabled = true;
        switch (Application.platform)
        {
            // NOTE: Web Player doesn't support FileStream
            case RuntimePlatform.OSXWebPlayer:
            case RuntimePlatform.WindowsWebPlayer:
                m_Logger = null;
                break;
            default:
                m_Logger = new HtmlLogger();
                break;
        }
        
        if (m_Logger != null)
        {
            m_Logger.Init();
            // logMessageReceivedThreaded can fire on any thread, not only the main thread.
            Application.logMessageReceivedThreaded += m_Logger.LogHandler;
        }
    }

    /// <summary>
    /// Returns early when no logger is attached. Otherwise it turns Print off and unsubscribes
    /// before closing the file, so no message reaches a disposed writer.
    /// </summary>
    void DisableLogging()
    {
        if (m_Logger == null)
        {
            return;
        }
        
        Print.Enabled = false;
        Application.logMessageReceivedThreaded -= m_Logger.LogHandler;
        if (m_Logger != null)
        {
            m_Logger.Destroy();
            m_Logger = null;
        }
    }
}
