/*
 * Each frame, writes the bundle version, bundle date and current time to the attached GUIText.
 */
using UnityEngine;

[AddComponentMenu("Scripts/Debug/FPSCounter")]
public class Version : MonoBehaviour
{
	void Update()
	{
		GetComponent<GUIText>().text = string.Format( "time:{2} ver:{0} build:{1}", HWUtils.getBundleVersion(), HWUtils.getBundleDate(), HWUtils.getTime().ToString( "dd.MM.yyyy HH:mm:ss" ) );
	}
}
