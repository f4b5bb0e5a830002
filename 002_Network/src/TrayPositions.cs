/*
 * Serializable chip positions and rotations, grouped per tray, held by a Unity component for the
 * inspector.
 */
using UnityEngine;

[System.Serializable]
public class ChipPos
{
    public Vector3 Position;
    public Quaternion Rotation;
}

[System.Serializable]
public class TrayChips
{
    public ChipPos[] Chips;
}

public class TrayPositions : MonoBehaviour
{
    [SerializeField]
    public TrayChips[] Trays;    
}
