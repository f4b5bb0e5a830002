/*
 * Gets a single device location fix through an Android Java plugin and reports it to callbacks.
 * GetLocation creates a GameObject holding the only LocationManager and runs a coroutine on it;
 * the coroutine starts the plugin, polls its status once a second for up to 20 seconds, calls
 * _Success with the coordinates or _Fail, then stops the plugin and destroys that object.
 * AndroidLocationManager lazily wraps the Java singleton and forwards each query as a JNI call.
 */
using UnityEngine;
using System.Collections;
using System;

public class LocationManager : MonoBehaviour {
	
	private static LocationManager m_Instance = null;
	private float m_Latitude;
	private float m_Longitude;
	
	public LocationServiceStatus Status {
		get {
			return AndroidLocationManager.Instance.Status;
		}
	}
	
	public float Latitude {
		get {
			return AndroidLocationManager.Instance.Latitude;
		}
	}
	
	public float Longitude {
		get {
			return AndroidLocationManager.Instance.Longitude;
		}
	}

	public static void GetLocation(Action<float, float> _Success, Action _Fail)
	{
		Print.LogError ("[Location] GetLocation");
		
		// A non-null instance means a request is still running, so a second call fails at once;
		// Stop clears it.
		if (m_Instance != null) {
			if (_Fail != null){
				_Fail();
			}
			
			return;
		}
		
		GameObject go = new GameObject ("LocationManager");
		
		m_Instance = go.AddComponent<LocationManager> ();
		
		m_Instance.StartCoroutine (m_Instance.GetLocationCoroutine (_Success, _Fail));
	}
	
	private void Get(float _Accuracy, float _Filter)
	{
		AndroidLocationManager.Instance.Start ();
	}
	
	private void Stop()
	{
		AndroidLocationManager.Instance.Stop ();
		
		// This destroys the object running the coroutine, so Stop must be the last step.
		GameObject.DestroyImmediate(m_Instance.gameObject);
		m_Instance = null;
	}
	
	IEnumerator GetLocationCoroutine (Action<float, float> _Success, Action _Fail)
	{
		Print.LogError ("[Location] GetLocationCoroutine");
	
		// Start service before querying location
		Get(500, 500);
	 
		// Wait until service initializes
		int maxWait = 20;
		// If the status stays Initializing, this loops 20 times and ends with maxWait at 0 after
		// about 20 seconds.
		while (Status == LocationServiceStatus.Initializing && maxWait > 0)
		{
			yield return new WaitForSeconds (1);
			maxWait--;
		}
	 
		// Service didn't initialize in 20 seconds
		if ((!AndroidLocationManager.Instance.HasLocation && maxWait < 1)
		    || Status == LocationServiceStatus.Failed)
		{
			if (_Fail != null) {
				_Fail();
			}
		}
	 
		// Access granted and location value could be retrieved
		else
		{
			if (maxWait > 0 || AndroidLocationManager.Instance.HasLocation){
				m_Latitude = Latitude;
				m_Longitude = Longitude;
			}
			
			if (_Success != null) {
				_Success(m_Latitude, m_Longitude);
			}
		}
	 
		// Stop service if there is no need to query location updates continuously
		Stop();
	}
}

public class AndroidLocationManager{
	
	static AndroidLocationManager m_Instance;
	
	private AndroidJavaObject javaInstance;
	
	private AndroidLocationManager()
	{
		// The Java class name and its static getInstance must exist in the plugin, or construction
		// throws.
		using (AndroidJavaClass jc = new AndroidJavaClass("com.casino.service.AndroidLocationManager")) {
			javaInstance = jc.CallStatic<AndroidJavaObject>("getInstance");
		}
	}
	
	public static AndroidLocationManager Instance
	{
		get
		{
			if(m_Instance == null)
				m_Instance = new AndroidLocationManager();
			return m_Instance;
		}
	}
	
	public void Start()
	{
		javaInstance.Call("start");
	}
	
	public void Stop()
	{
		javaInstance.Call("stop");
	}
	
	public float Latitude{
		get{
			// The Java double is narrowed to float, keeping about 7 significant digits.
			return (float)javaInstance.Call<double>("getLatitude");
		}
	}
	
	public float Longitude{
		get{			
			return (float)javaInstance.Call<double>("getLongitude");
		}
	}
	
	public LocationServiceStatus Status{
		get{			
			// The Java int is cast straight to Unity's enum, so the Java status codes must use the
			// same numeric values.
			return (LocationServiceStatus)javaInstance.Call<int>("getStatus");
		}
	}
	
	public bool HasLocation{
		get{			
			return (bool)javaInstance.Call<bool>("hasLocation");
		}
	}
}
