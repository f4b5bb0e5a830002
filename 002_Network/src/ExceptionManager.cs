/*
 * Keeps the latest Unity error or exception in a file in the temporary cache and uploads it on the
 * next launch, deleting the file only after a successful upload.
 */
using UnityEngine;
using System;
using System.IO;
using System.Collections;

using hater;

public class ExceptionManager : MonoBehaviour
{
	private	const string	LOGS_FILENAME = "Exception.log";

	private	string	m_ExceptionFilePath;
	private	string	ExceptionFilePath { get { return m_ExceptionFilePath; } }

	/// <summary>
	/// The static constructor creates the singleton component, so calling Init is enough to start
	/// it.
	/// </summary>
	static ExceptionManager()
	{PluginUtility.CreateSinglton<ExceptionManager>();}
	public  static void Init() { Print.Log("[ExceptionManager] Init"); }

	void Awake()
	{
		m_ExceptionFilePath = Path.Combine(Application.temporaryCachePath, LOGS_FILENAME);
		Application.logMessageReceivedThreaded += LogException;

		if (File.Exists(ExceptionFilePath))
		{
			try
			{
				String _Log = File.ReadAllText(ExceptionFilePath);
				StartCoroutine(Send(_Log));
			}
			catch (Exception _Ex)
			{Print.Log(_Ex.Message);}
		}
	}

	/// <summary>
	/// May run off the main thread. WriteAllText overwrites the file, so only the latest error is
	/// kept, and nothing is written while the game is closing.
	/// </summary>
	private void LogException(string _LogString, string _StackTrace, LogType _Type)
	{
		if (GameManager.IsClosing)
			return;

		if (_Type == LogType.Exception || _Type == LogType.Error)
		{
			try
			{
				File.WriteAllText(
					ExceptionFilePath,
					Utility.StringFormat(
						"[{0}] {1}\n{2}\n",
						DateTime.Now.ToString(),
						_LogString,
						_StackTrace)
					);
			}
			catch (Exception _Ex)
			{Print.Log(_Ex.Message);}
		}
	}

	private void Clear()
	{
		try
		{
			if (File.Exists(ExceptionFilePath))
			{File.Delete(ExceptionFilePath);}
		}
		catch (Exception _Ex)
		{Print.Log(_Ex.Message);}
	}

	/// <summary>
	/// Posts the text as a URL-escaped "data" form field. A failed request leaves the file in place
	/// for the next launch.
	/// </summary>
	private IEnumerator Send(string _Log)
	{
		if (!String.IsNullOrEmpty(_Log))
		{
			Print.Log("[ExceptionManager] Sending log: " + _Log);

			byte[] postData = System.Text.Encoding.UTF8.GetBytes("data=" + WWW.EscapeURL(_Log));
			string request = string.Format("https://base.{0}/poker/automation/got_exception.php?{1}", AppConfig.AUTOMATION_DOMAIN_NAME, Utility.GetRequestParams(false));
			WWW www = new WWW(request, postData);
			yield return www;
			if (www.isDone && string.IsNullOrEmpty(www.error))
			{
				Clear();
			}
		}
	}
}
