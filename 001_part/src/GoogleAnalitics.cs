using UnityEngine;

public class GoogleAnalitics {
	// Private variables
	private static AndroidJavaClass m_Analitics;

	public GoogleAnalitics() { }

	/// <summary>
	/// Inicializacion de la statistica
	/// </summary>
	/// <param name="_Key">
	/// El key de la aplicacion
	/// </param>
	public static void Initialize(string _Key, bool _Debug) {
		// On other platforms m_Analitics stays null, which turns every later call into a no-op.
		if (Application.platform == RuntimePlatform.Android) {
			m_Analitics = new AndroidJavaClass("com.casino.service.GoogleAnalyticsManager");
			m_Analitics.CallStatic("init", _Key, _Debug);
		}
	}

	/// <summary>
	/// Envio de la estadistica.
	/// </summary>
	/// <param name="_Category">
	/// Nombre del momento en que se mandua el evento "Game"
	/// </param>
	/// <param name="_Action">
	/// Nombre de la accion "Play"
	/// </param>
	/// <param name="_Label">
	/// Nombre del juego "Bingo"
	/// </param>
	/// <param name="_Value">
	/// Valor del evento "124", Si el evento es alismo se debe poner "0".
	/// </param>
	public static void SendEvent(string _Category, string _Action,
	                             string _Label, long _Value) {
		// Events sent before Initialize, or off Android, are silently dropped; nothing is queued.
		if (Application.platform == RuntimePlatform.Android && m_Analitics != null) {
			// The value is passed as a boxed java.lang.Long object rather than a primitive long,
			// so the Java side receives an object argument.
			m_Analitics.CallStatic("sendEvent", _Category, _Action, _Label,
			                       new AndroidJavaObject("java.lang.Long", _Value));
		}
	}

	/// <summary>
	/// Envia los datos de en que moemnto se esta.
	/// </summary>
	/// <param name="_Screen">
	/// _Screen.
	/// </param>
	public static void TrackScreen(string _Screen) {
		if (Application.platform == RuntimePlatform.Android &&
		    m_Analitics != null) {
			m_Analitics.CallStatic("trackScreen", _Screen);
		}
	}
}
