/*
 * Eases a 0 to 1 Phase toward 1 while Enable is set and toward 0 otherwise, then maps it into any
 * range with SmoothStep.
 */
using UnityEngine;

public class Smoother
{
    public Smoother(float _Speed, bool _Enable)
    {
        this.Speed = _Speed;
        this.Enable = _Enable;
        // Starting Phase at the target end means a Smoother created enabled shows no fade in.
        this.Phase = _Enable ? 1f : 0f;
    }

    public Smoother(float _Speed)
    {
        this.Speed = _Speed;
    }

    public Smoother()
    {
        this.Speed = 1f;
    }

    public float Phase { get; set; }

    public bool Enable { get; set; }

    public float Speed { get; set; }

    public void Update()
    {
        if (Enable)            
        {
            if(Phase != 1f)
                Phase = Mathf.Clamp01(Phase + Time.deltaTime * Speed);
        }
        else 
        {
            if(Phase != 0f)
                Phase = Mathf.Clamp01(Phase - Time.deltaTime * Speed);
        }
    }

    public float Evaluate(float _Min, float _Max)
    {
        return Mathf.SmoothStep(_Min, _Max, Phase);
    }
}
