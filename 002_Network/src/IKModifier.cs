/*
 * Wraps an InteractionObject used as an IK target. While bound to an object that is active, it
 * copies that object's x and z each Update and LateUpdate. On binding, a coroutine turns the
 * "Pivot" child from its starting rotation toward the "TargetRotation" child's rotation, following
 * a weight curve over time, on the axes m_RotateAxis allows. Init runs only once and is called
 * from both Awake and BindWithObject, so binding works even before Awake.
 */
using UnityEngine;
using System.Collections;
using RootMotion.FinalIK;

public class IKModifier : MonoBehaviour 
{
	private const string TARGET_ROTATE = "TargetRotation";
    private const string CURRENT       = "Pivot";

    InteractionObject m_InteractionObject;

    Transform m_InteractionObjectTargerRotate;
    Quaternion m_InitRotation;

    Transform m_Current;
    GameObject m_BindObject;
	
	[SerializeField]Vector3 		m_RotateAxis = new Vector3(0,1,0);
    float                           m_StartTime;
	bool m_Inited            = false;

    [SerializeField] InteractionObject.WeightCurve m_RotationWeightCurve;

    public InteractionObject InteractionObj
    {
        get
        {
            return m_InteractionObject;
        }
    }

	private void Awake()
	{
		Init();
	}

	private void Update()
    {
        UpdatePos();
    }

    /// <summary>
    /// Running in LateUpdate too picks up a bind object that moved after this component's Update.
    /// </summary>
    private void LateUpdate()
    {
        UpdatePos();
    }
	
	public void Apply()
	{
		UpdatePos();
	}

    public void UpdatePos()
    {
		// The height is kept; an inactive bind object leaves the position where it is.
		if(m_BindObject != null && m_BindObject.gameObject.activeSelf)
		{
			transform.position = new Vector3(m_BindObject.transform.position.x, transform.position.y, m_BindObject.transform.position.z);
		} 
	}
	
	public void Init()
	{
		if(m_Inited)
			return;
		m_Inited = true;

        m_InteractionObject            = GetComponent<InteractionObject>();

        m_InteractionObjectTargerRotate = transform.FindChild(TARGET_ROTATE);
        m_Current                      = transform.FindChild(CURRENT);
        if(m_Current != null)
        {
            // The Pivot's world rotation is recorded once, and each bind resets the Pivot to it.
            m_InitRotation = m_Current.transform.rotation;
        }
	}

    public void BindWithObject(GameObject _BindObject)
    {   
        Init();
        m_BindObject      = _BindObject;
        if(m_Current != null)
        {
            m_Current.gameObject.transform.rotation = m_InitRotation;
            // The start time is reset, so the weight curve runs from its beginning for the new
            // binding.
            m_StartTime = Time.time;
            StartRotation();
        }
    }

    public void Unbind()
    {
        m_BindObject = null;
        // Stopping coroutines ends the rotation, and the Pivot keeps its last rotation.
        StopAllCoroutines();
    }
	
	public void StartRotation()
	{
        StartCoroutine(CoRotateIfNeed());
    }

    private IEnumerator CoRotateIfNeed()
    {
        if(m_InteractionObjectTargerRotate == null)
            yield break;

        while(true)
        {	
            Quaternion l_TargetRot  = m_InteractionObjectTargerRotate.rotation;
            float      l_Time       = Time.time - m_StartTime;
            // The weight comes from seconds since binding: a weight of 0.5 puts the rotation
            // halfway between the start and the target.
            float      l_Weight     = m_RotationWeightCurve.GetValue(l_Time);
           var         l_SrcRot     = Quaternion.Lerp(m_InitRotation, l_TargetRot, l_Weight);
			
            m_Current.transform.rotation = GetByAxis(m_InitRotation,l_SrcRot);
            yield return null;
        }
	}
	
	/// <summary>
	/// Each Euler component whose axis value is zero keeps its starting angle; with the default
	/// (0,1,0) only the y angle turns.
	/// </summary>
	Quaternion GetByAxis(Quaternion _InitRotation, Quaternion _Q)
	{
		var l_ResultQ = _Q.eulerAngles;
		return Quaternion.Euler(
				new Vector3(m_RotateAxis.x==0?_InitRotation.eulerAngles.x:l_ResultQ.x,
				m_RotateAxis.y==0?_InitRotation.eulerAngles.y:l_ResultQ.y,
				m_RotateAxis.z==0?_InitRotation.eulerAngles.z:l_ResultQ.z)
				);
	}
}
