/*
 * Holds six preference-store names as public string fields, each starting empty.
 */
using UnityEngine;

public class SharedPreferenceNames
{
    public string POKERIST = string.Empty;
    public string LOGIN = string.Empty;
    public string VIP_MULTIVIEW = string.Empty;
    public string MULTIVIEW = string.Empty;
    public string VIP = string.Empty;
    public string EMPTY = string.Empty;
}
