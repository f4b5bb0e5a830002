/*
 * Drives a FinalIK InteractionSystem so the dealer's hands reach targets that depend on the
 * current Animator state and the reserved hand and card. Init maps every child of the parent's
 * "Modifiers" transform by name. ReserveHandAndCard picks the hand and card, and UpdateIK must
 * then run each frame. For a listed state on layer 0, the state's mask is formatted with place,
 * hand and card numbers into a child name, and that child's InteractionObject is started. During a
 * transition into another listed state, the effectors move to a floating modifier whose pose,
 * weight curves and multipliers are blended from the current target toward the next one until the
 * transition ends. m_CurrInteractionObject, m_NextInteractionObject, m_InteractionStarted and
 * CurrentState carry this progress between frames.
 */
using UnityEngine;
using System.Collections.Generic;
using RootMotion.FinalIK;

public class IKAnimatorSetup : MonoBehaviour 
{
	/// <summary>
	/// Every effector in this array is stopped and started together, except in CheckCurrentStateIK.
	/// </summary>
	[SerializeField] FullBodyBipedEffector[] m_Effectors;
	
	/// <summary>
	/// Filled in Init with every child of "Modifiers", keyed by the child's name, which GetModifer
	/// builds.
	/// </summary>
	Dictionary<string,IKModifier> m_TargetMap = new Dictionary<string, IKModifier>();
    /// <summary>
    /// SetIkModiferPosition adds each bound modifier here once.
    /// </summary>
    List<IKModifier> m_RestoreMap = new List<IKModifier>();
	
	public BlackjackBaseDealerAnimator.HandDescriptor HandDesc { get; set;}

	/// <summary>
	/// While the current state's target is active this holds it; m_NextInteractionObject is set
	/// only while a transition blends toward another target.
	/// </summary>
	[SerializeField] InteractionObject m_CurrInteractionObject  = null;
	[SerializeField] InteractionObject m_NextInteractionObject  = null;
    Transform         m_BindObject;

	/// <summary>
	/// The "FloatingModifier" child; during a transition the effectors follow its
	/// InteractionObject, whose values UpdateFloatingIK rewrites every frame.
	/// </summary>
	IKModifier        m_FloatingMod;
	InteractionSystem m_InteractionSystem;
	const int MAX_LOSE_CHIPS_PLACE_INDEX = 3;

    public InteractionSystem InteractionSystem
    {
        get
        {
            return m_InteractionSystem;
        }
    }
    /// <summary>
    /// Transform of the interaction object most recently started by CheckCurrentStateIK.
    /// </summary>
    public Transform LastModifier { get; private set; }
	
	int m_CardIndex = 0;

	Animator m_Animator;
	const string MODIFERS = "Modifiers";

	/// <summary>
	/// One entry per Animator state: StateName is matched on layer 0, and StateMask is a format
	/// string that gets the place number as {0}, the hand number as {1} and the two-digit card
	/// number as {2}. Bind moves the target to the bind object's x and z. BindNotDynamic keeps that
	/// a one-time move instead of a follow.
	/// </summary>
	[System.Serializable]
	public class HandAnimationStateData
	{
		public string StateName;
		public string StateMask;
        public bool   Bind;
        public bool   BindNotDynamic;
	}
	[SerializeField] List<HandAnimationStateData> m_HandInteractionMap;
	    
    /// <summary>
    /// The order matters: the current state's target starts first, then a new transition is
    /// detected, and then the blend is updated.
    /// </summary>
    private void ProcessIk()
    {
		bool isSimulating = false;
		
		if(!isSimulating)
		{
			CheckCurrentStateIK();
			CheckFloatingIK();
			UpdateFloatingIK();
		}
    }
	
	bool m_InteractionStarted = false;
	int CurrentState = 0;
	/// <summary>
	/// Only the first map entry whose name matches is used, and it starts only once, until UpdateIK
	/// or ResetModifier clears m_InteractionStarted. The effector loop breaks after its first pass,
	/// so only the first effector is started here.
	/// </summary>
	void CheckCurrentStateIK()
	{
		foreach(var i_HandInteractionMapData in m_HandInteractionMap)
		{
			if(m_Animator.GetCurrentAnimatorStateInfo(0).IsName(i_HandInteractionMapData.StateName))
			{
				CurrentState = m_Animator.GetCurrentAnimatorStateInfo(0).fullPathHash;
				if(m_InteractionStarted == false)
				{
					foreach(FullBodyBipedEffector i_Effector in m_Effectors) 
					{
						if(HandDesc != null)
						{
							string l_Modifer = GetModifer(i_HandInteractionMapData.StateMask, HandDesc, m_CardIndex);
							if(m_TargetMap.ContainsKey(l_Modifer))
							{
								SetIkModiferPosition(i_HandInteractionMapData);
								
								InteractionObject l_Item = m_TargetMap[l_Modifer].InteractionObj;
								m_InteractionSystem.fadeInTime = l_Item.FadeInTime;
								
								// If the object is already current, the interaction is not
								// restarted; the state is only marked as started.
								if(m_CurrInteractionObject != l_Item)
								{
						            LastModifier = l_Item.transform;
									l_Item.CommonWeight = 1f;
						        	m_InteractionSystem.StartInteraction(i_Effector, l_Item, true);
								}
								m_CurrInteractionObject = l_Item;
								m_InteractionStarted = true;
							}
						}
						break;
					}
				}
				
				break;
			}
		}
	}

	void CheckFloatingIK()
	{
		// This works once per transition: m_NextInteractionObject stays set until the transition
		// ends, so later frames skip it. A fullPathHash of 0 is treated as no next state.
		if(m_Animator.IsInTransition(0))//if change state
		{
			if(m_NextInteractionObject == null)//not execute
			{
				AnimatorStateInfo l_AnimatorTransition = m_Animator.GetNextAnimatorStateInfo(0);
				if(l_AnimatorTransition.fullPathHash != 0)//not null state
				{
					HandAnimationStateData l_DstData = null;
					foreach(var i_HandInteractionMapData in m_HandInteractionMap)
					{
						if(l_AnimatorTransition.IsName(i_HandInteractionMapData.StateName))
						{
							l_DstData = i_HandInteractionMapData;
							break;
						}
					}
					if(l_DstData != null && HandDesc != null)
					{
						string l_Modifer = GetModifer(l_DstData.StateMask, HandDesc, m_CardIndex);
						IKModifier l_DstModifier = m_TargetMap.ContainsKey(l_Modifer) ? m_TargetMap[l_Modifer] : null;
						
						// When the next state's target differs from the current one, all effectors
						// switch to the floating modifier, which UpdateFloatingIK then moves
						// between the two targets.
						if(l_DstModifier != null && l_DstModifier.InteractionObj != m_CurrInteractionObject)
						{
							m_NextInteractionObject = l_DstModifier.InteractionObj;
						foreach(FullBodyBipedEffector i_Effector in m_Effectors) 
						{
							m_InteractionSystem.StopInteraction(i_Effector);
						}
						foreach(FullBodyBipedEffector i_Effector in m_Effectors) 
						{
							m_InteractionSystem.StartInteraction(i_Effector, m_FloatingMod.InteractionObj, true);
						}
						}
					}
				}
			}
		}
	}

    private void UpdateFloatingIK()
    {
		if(m_NextInteractionObject == null)
		{
			if(m_CurrInteractionObject != null)
			{
				if(m_Animator.IsInTransition(0))//if change state
				{
					// Without a pending blend, the current target fades with the transition: a
					// normalizedTime of 0.25 gives a weight of 0.75.
					m_CurrInteractionObject.CommonWeight = 1f - m_Animator.GetAnimatorTransitionInfo(0).normalizedTime;
				}
				else
				{
					m_CurrInteractionObject.CommonWeight = 1f;
				}
			}
			return;
		}
		// Once the transition ends, the reset clears both objects, and CheckCurrentStateIK starts
		// the new state's own target directly.
		if(m_Animator.IsInTransition(0) == false && m_NextInteractionObject != null)
		{
			ResetModifier();

			CheckCurrentStateIK();
			return;
		}

		// With no current target, the floating modifier takes the next target's pose and curves,
		// and its weight rises with transition progress from 0 toward 1.
		if(m_CurrInteractionObject == null)
		{
			m_FloatingMod.transform.position = m_NextInteractionObject.transform.position;
			m_FloatingMod.transform.rotation = m_NextInteractionObject.transform.rotation;
			CopyInteractionObject(m_NextInteractionObject,    m_FloatingMod.InteractionObj);
			m_FloatingMod.InteractionObj.CommonWeight = m_Animator.GetAnimatorTransitionInfo(0).normalizedTime;
		}
		else
		{
			m_FloatingMod.InteractionObj.CommonWeight = 1f;
			// With both targets present, the weight stays full and the blend lies in the pose,
			// curves and multipliers.
			Lerp(m_FloatingMod.InteractionObj,    m_CurrInteractionObject,    m_NextInteractionObject, m_Animator.GetAnimatorTransitionInfo(0).normalizedTime);
		}
		
    }
	
	/// <summary>
	/// Pose is interpolated by the clamped time. Each weight curve is sampled at its own state's
	/// playing time and stored as a constant curve, so the result stays flat wherever the
	/// interaction system samples it. Initiate runs after the arrays are replaced.
	/// </summary>
	private void Lerp(InteractionObject _Base, InteractionObject _A, InteractionObject _B, float _Time)
	{
		_Time = Mathf.Clamp01(_Time);
			_Base.transform.position = Vector3.Lerp(_A.transform.position, _B.transform.position, _Time);
			_Base.transform.rotation = Quaternion.Lerp(_A.transform.rotation, _B.transform.rotation, _Time);

        float l_TimeA = CurrentStateTime();
        float l_TimeB = NextStateTime();

        List<InteractionObject.WeightCurve> l_WeightCurves  = new List<InteractionObject.WeightCurve>();
        List<InteractionObject.Multiplier>  l_MultiCurves   = new List<InteractionObject.Multiplier>();	
        // The second, mirrored call adds the curve types only B has. At t = 0.25 a shared type
        // gives lerp(a, b, 0.25), a type only in A gives a × 0.75, and a type only in B gives b ×
        // 0.25.
        LerpCurves(l_WeightCurves, _A, _B, l_TimeA, l_TimeB, _Time);
        LerpCurves(l_WeightCurves, _B, _A, l_TimeB, l_TimeA, 1f - _Time);
        LerpMultipliers(l_MultiCurves, _A, _B, _Time);
        LerpMultipliers(l_MultiCurves, _B, _A, 1f - _Time);
		_Base.weightCurves = l_WeightCurves.ToArray();
		_Base.multipliers  = l_MultiCurves.ToArray();
        _Base.Initiate();
	}

    /// <summary>
    /// _TimeA and _TimeB are the sample times for A's and B's curves, and _Time is the share of B.
    /// </summary>
    private void LerpCurves(List<InteractionObject.WeightCurve> _WeightCurves, InteractionObject _A, InteractionObject _B, float _TimeA, float _TimeB, float _Time)
    {
        for(int i_CurveIndex = 0; i_CurveIndex < _A.weightCurves.Length; ++i_CurveIndex)
        {
            InteractionObject.WeightCurve l_FromCurve   = _A.weightCurves[i_CurveIndex];

            bool l_Exist = false;
            foreach(var l_ToCurve in _WeightCurves)
            {
                if(l_ToCurve.type == l_FromCurve.type)
                {
                    l_Exist = true;
                    break;
                }
            }

            // A type already written by the earlier call is skipped, so each type appears once.
            if(l_Exist)
                continue;

            float l_FromValue = 0f;
            bool  l_NotContains = false;
            for(int j_CurveIndex = 0; j_CurveIndex < _B.weightCurves.Length; ++j_CurveIndex)
            {
                InteractionObject.WeightCurve l_ToCurve   = _B.weightCurves[j_CurveIndex];

                if(l_ToCurve.type == l_FromCurve.type)
                {
                    float l_FromTargetValue = l_FromCurve.curve.Evaluate(_TimeA);
                    float l_ToTargetValue   = l_ToCurve.curve.Evaluate(_TimeB);
                    l_FromValue = Mathf.Lerp(l_FromTargetValue,    l_ToTargetValue, _Time);
                    l_NotContains       = true;
                    break;
                }
            }

            // A type missing from B fades toward zero as _Time grows.
            if(!l_NotContains)
                l_FromValue = l_FromCurve.curve.Evaluate(_TimeA) * (1f - _Time);

            var l_TypeCurve = new InteractionObject.WeightCurve();
            l_TypeCurve.type  = l_FromCurve.type;
            l_TypeCurve.curve = CrtInfiniteCurve(l_FromValue);
            _WeightCurves.Add(l_TypeCurve);
        }
    }

    /// <summary>
    /// Multipliers are matched by their curve and result pair, and their values are blended the
    /// same way as the weight curves.
    /// </summary>
    private void LerpMultipliers(List<InteractionObject.Multiplier> _MultiCurves, InteractionObject _A, InteractionObject _B, float _Time)
    {
        for(int i_MultiIndex = 0; i_MultiIndex < _A.multipliers.Length; ++i_MultiIndex)
        {
            InteractionObject.Multiplier l_FromMulti   = _A.multipliers[i_MultiIndex];

            bool l_Exist = false;
            foreach(var l_ToMulti in _MultiCurves)
            {
                if(l_ToMulti.curve == l_FromMulti.curve && l_ToMulti.result == l_FromMulti.result)
                {
                    l_Exist       = true;
                    break;
                }
            }

            if(l_Exist)
                continue;

            float l_FromValue   = 0f;
            bool  l_NotContains = false;

            for(int j_MultiIndex = 0; j_MultiIndex < _B.multipliers.Length; ++j_MultiIndex)
            {
                InteractionObject.Multiplier l_ToMulti   = _B.multipliers[j_MultiIndex];

                if((l_ToMulti.curve == l_FromMulti.curve) && (l_ToMulti.result == l_FromMulti.result))
                {
                    float l_FromMultiplier = l_FromMulti.multiplier;
                    float l_ToMultiplier   = l_ToMulti.multiplier;
                    l_FromValue = Mathf.Lerp(l_FromMultiplier,    l_ToMultiplier, _Time);
                    l_NotContains       = true;
                    break;
                }
            }

            if(!l_NotContains)
                l_FromValue = l_FromMulti.multiplier * (1f - _Time);

            var l_Multiplier = new InteractionObject.Multiplier();
            l_Multiplier.curve      = l_FromMulti.curve;
            l_Multiplier.result     = l_FromMulti.result;
            l_Multiplier.multiplier = l_FromValue;
            _MultiCurves.Add(l_Multiplier);
        }
    }
	
	/// <summary>
	/// Two keys with equal values and zero tangents give a curve that stays at _Value from 0 to
	/// 55000.
	/// </summary>
	private AnimationCurve CrtInfiniteCurve(float _Value)
	{
		AnimationCurve l_New = new AnimationCurve();
		Keyframe l_KeyStart = new Keyframe(0f,   _Value, 0f, 0f);
		Keyframe l_KeyEnd   = new Keyframe(55000.0f, _Value, 0f, 0f);
		l_New.AddKey(l_KeyStart);
		l_New.AddKey(l_KeyEnd);
		
		return l_New;
	}
	
	/// <summary>
	/// The weight curves are rebuilt from copied keys, so later edits to _To leave _From's curves
	/// alone. The multipliers are new entries holding the same field values. Initiate runs after
	/// both arrays are replaced.
	/// </summary>
	private void CopyInteractionObject(InteractionObject _From, InteractionObject _To)
	{
		List<InteractionObject.WeightCurve> l_CurveWeights = new List<InteractionObject.WeightCurve>();
		for(int i = 0; i < _From.weightCurves.Length; ++i)
		{
			
			InteractionObject.WeightCurve l_WeightCurve = new InteractionObject.WeightCurve();
		
			var l_Src = _From.weightCurves[i];
			l_WeightCurve.type = l_Src.type;
			
			AnimationCurve l_NewCurve = new AnimationCurve(l_Src.curve.keys);
			l_WeightCurve.curve = l_NewCurve;
			
			l_CurveWeights.Add(l_WeightCurve);
		}
		_To.weightCurves = l_CurveWeights.ToArray();
		
		List<InteractionObject.Multiplier> l_CurveMultipliers = new List<InteractionObject.Multiplier>();
		for(int i = 0; i < _From.multipliers.Length; ++i)
		{
			InteractionObject.Multiplier l_Multiplier = new InteractionObject.Multiplier();
		
			var l_Src = _From.multipliers[i];
			l_Multiplier.curve      = l_Src.curve;
			l_Multiplier.multiplier = l_Src.multiplier;
			l_Multiplier.result     = l_Src.result;

			l_CurveMultipliers.Add(l_Multiplier);
		}
		_To.multipliers = l_CurveMultipliers.ToArray();
		_To.Initiate();
		
	}

	/// <summary>
	/// Numbers are 1-based. The hand number goes up by one more when there are several hands, and
	/// the card number is zero-padded to two digits. For example, with mask "C{0}_{1}_{2}",
	/// PlaceIndex 2, IndexOfHandId returning 0, two hands and card index 3, the result is
	/// "C3_2_04"; card index 9 gives "10".
	/// </summary>
	private string GetModifer(string _Mask, BlackjackBaseDealerAnimator.HandDescriptor _HandDesc, int _CardIndex)
	{
		int l_RelativeHandIndex = _HandDesc.IndexOfHandId(_HandDesc.HandId) + 1;
		if(_HandDesc.Hands != null && _HandDesc.Hands.Length > 1)
			++l_RelativeHandIndex;
		return string.Format(_Mask, _HandDesc.PlaceIndex + 1, l_RelativeHandIndex, _CardIndex < 9 ? "0" + (_CardIndex + 1) : (_CardIndex + 1) + "");
	}

    /// <summary>
    /// This only acts when the state asks for binding and a bind object was reserved. The target
    /// gets the bind object's x and z and keeps its own height, and unless BindNotDynamic is set,
    /// the modifier keeps following that object.
    /// </summary>
    private void SetIkModiferPosition(HandAnimationStateData _State)
    {
        if(_State == null)
            return;

        string  l_Modifer      = GetModifer(_State.StateMask, HandDesc, m_CardIndex);
        IKModifier l_DstModifier = m_TargetMap.ContainsKey(l_Modifer) ? m_TargetMap[l_Modifer] : null;
        if(l_DstModifier != null)
        {
            InteractionObject l_InteractObj = l_DstModifier.InteractionObj;
            if(m_BindObject != null && _State.Bind)
            {
                if(!_State.BindNotDynamic)
                    l_DstModifier.BindWithObject(m_BindObject.gameObject);
                l_InteractObj.transform.position = new Vector3(m_BindObject.transform.position.x, l_InteractObj.transform.position.y, m_BindObject.position.z);
                if(!m_RestoreMap.Contains(l_DstModifier))
                    m_RestoreMap.Add(l_DstModifier);
            }
        }
    }

    /// <summary>
    /// Elapsed seconds in the current state: a normalizedTime of 0.5 on a 2 second clip at speed 1
    /// gives 1.
    /// </summary>
    private float CurrentStateTime()
    {
        AnimatorStateInfo l_CurrentStateInfo = m_Animator.GetCurrentAnimatorStateInfo(0);
        return l_CurrentStateInfo.normalizedTime * l_CurrentStateInfo.length * m_Animator.speed;
    }

    private float NextStateTime()
    {
        AnimatorStateInfo l_NextStateInfo = m_Animator.GetNextAnimatorStateInfo(0);

        // A hash of 0 means there is no next state, so the time is 0.
        if(l_NextStateInfo.fullPathHash == 0)
            return 0f;

        return l_NextStateInfo.normalizedTime * l_NextStateInfo.length * m_Animator.speed;
    }

	/// <summary>
	/// This must run before UpdateIK. It expects the parent to have a "Modifiers" child holding a
	/// "FloatingModifier"; the floating one is added to the map along with the others, and two
	/// children with the same name make Dictionary.Add throw.
	/// </summary>
	public void Init()
    {
		Transform l_Modifers = transform.parent.FindChild(MODIFERS);

        m_FloatingMod = l_Modifers.FindChild("FloatingModifier").GetComponent<IKModifier>();
		m_FloatingMod.InteractionObj.FadeInTime = 0f;
        m_FloatingMod.InteractionObj.NormalInterpolation = true;
        
        foreach(Transform item in l_Modifers)
        {
            m_TargetMap.Add(item.name, item.GetComponent<IKModifier>());
        }
        
        m_Animator = GetComponent<Animator>();
		m_InteractionSystem = GetComponent<InteractionSystem>();
	}

	/// <summary>
	/// This looks up the target for any hand and card under the current state without starting it,
	/// and returns null when no entry or child matches.
	/// </summary>
	public Transform GetModifierForCurrentState(BlackjackBaseDealerAnimator.HandDescriptor _HandDesc, int _CardIndex)
	{
		foreach(var i_Best in m_HandInteractionMap)
		{
			AnimatorStateInfo l_CurrentStateInfo = m_Animator.GetCurrentAnimatorStateInfo(0);
			if(l_CurrentStateInfo.IsName(i_Best.StateName))
			{
				string l_NextState   = GetModifer(i_Best.StateMask, _HandDesc, _CardIndex);
				if(m_TargetMap.ContainsKey(l_NextState))
				{
					InteractionObject l_Item = m_TargetMap[l_NextState].InteractionObj;
					return l_Item.transform;
				}
			}
		}

		return null;
	}
	
	/// <summary>
	/// Leaving the state that started the interaction stops the effectors before the new state is
	/// checked. While blending from no current target, the interaction system runs on the next
	/// state's time.
	/// </summary>
	public void UpdateIK()
    {
		if(m_Animator)
        {
        	if(m_Animator.GetCurrentAnimatorStateInfo(0).fullPathHash != CurrentState && m_InteractionStarted)
			{
				m_InteractionStarted = false;
	   			ResetModifier();
			}
	        
            ProcessIk();
	       
	        // Here the floating modifier's curves come from the next target, so the next state's
	        // playing time is passed.
	        if(m_CurrInteractionObject == null && m_NextInteractionObject != null)
            	m_InteractionSystem.UpdateIK(NextStateTime());
	        else
	            m_InteractionSystem.UpdateIK(CurrentStateTime());
        }
	}

    /// <summary>
    /// Starts the given modifier on every effector directly, without changing the current or next
    /// object.
    /// </summary>
    public void StartModifier(IKModifier _Mod)
    {
        foreach(FullBodyBipedEffector i_Effector in m_Effectors)
        {
            InteractionObject l_Item = _Mod.InteractionObj;
            m_InteractionSystem.fadeInTime = l_Item.FadeInTime;
            
            m_InteractionSystem.StartInteraction(i_Effector, l_Item, true);
        }
    }
	
	/// <summary>
	/// This stops the effectors only when _Obj carries the current interaction object;
	/// m_CurrInteractionObject itself stays set.
	/// </summary>
	public void StopInteraction(Transform _Obj)
	{
		if(_Obj == null)
            return;
	   
        InteractionObject l_Item = _Obj.GetComponent<InteractionObject>();
        if(l_Item == null || l_Item != m_CurrInteractionObject)
            return;
        
		foreach(FullBodyBipedEffector i_Effector in m_Effectors) 
        {
			m_InteractionSystem.StopInteraction(i_Effector);
		}
	}
	

	/// <summary>
	/// These values are read on the next UpdateIK, when the target name is built.
	/// </summary>
	public void ReserveHandAndCard(BlackjackBaseDealerAnimator.HandDescriptor _HandDesc, int _CardIndex, Transform _BindObj = null)
	{
		HandDesc           = _HandDesc;
		m_CardIndex       = _CardIndex;
		m_BindObject       = _BindObj;
	}

	/// <summary>
	/// This stops every effector and clears all progress, so the next CheckCurrentStateIK starts
	/// from scratch.
	/// </summary>
	public void ResetModifier()
	{
		foreach(FullBodyBipedEffector i_Effector in m_Effectors) 
		{
			m_InteractionSystem.StopInteraction(i_Effector);
		}
		
		m_InteractionStarted = false;
	
		m_CurrInteractionObject       = null;
		m_NextInteractionObject       = null;

		CurrentState        = 0;
	}
}
