/*
 * Each public method raises its matching delegate only when a listener is assigned, so a caller
 * such as a Unity animation event can run these methods by name without any link to the listeners.
 */
using UnityEngine;

public class DealerAnimationEvents : MonoBehaviour {

    public System.Action OnCard1Staged;
    public System.Action OnCard2Staged;
    public System.Action OnTakeCard1;
    public System.Action OnTakeCard2;
    public System.Action OnChipsTaked1;
    public System.Action OnChipsStaged1;

    public System.Action OnSound;

    public void Card1Staged()
    {
        if(OnCard1Staged != null)
            OnCard1Staged();
    }

    public void Card2Staged()
    {
        if(OnCard2Staged != null)
            OnCard2Staged();
    }

    public void TakeCard1()
    {
        if(OnTakeCard1 != null)
            OnTakeCard1();
    }

    public void TakeCard2()
    {
        if(OnTakeCard2 != null)
            OnTakeCard2();
    }

    public void ChipsTaked1()
    {
        if(OnChipsTaked1 != null)
            OnChipsTaked1();
    }

    public void ChipsStaged1()
    {
        if(OnChipsStaged1 != null)
            OnChipsStaged1();
    }


    /// <summary>
    /// ChipsSound1 and Sound both raise OnSound, so either hook runs the same sound listener.
    /// </summary>
    public void ChipsSound1()
    {
        if(OnSound != null)
            OnSound();
    }

    public void Sound()
    {
        if(OnSound != null)
            OnSound();
    }
}
