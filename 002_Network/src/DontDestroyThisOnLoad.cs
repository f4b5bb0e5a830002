/*
 * Keeps this object alive across scene loads by marking it in Awake.
 */
using UnityEngine;

[AddComponentMenu("Scripts/Utils/DontDestroyThisOnLoad")]
public class DontDestroyThisOnLoad : MonoBehaviour
{
    private void Awake()
    {
        DontDestroyOnLoad(this);
    }
}
