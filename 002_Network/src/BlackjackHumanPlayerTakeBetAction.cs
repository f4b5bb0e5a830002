/*
 * Animates a pair of avatar hands lifting one or more chip stacks off the table and carrying them
 * into a tray, where each chip is credited and its object recycled. Start takes over the stacks,
 * sorts them sideways relative to the dealer, and parents the first stack under a temporary root
 * transform. Animation events relayed by PlayerHandsAvatar drive the stages. OnTakeChips grips a
 * stack, and GripNext then either freezes the animator while the hands hop over to the next stack
 * and slide down onto it, or starts the flight to the tray. LateUpdate moves the root and the
 * avatar root together for whichever stage is active, chosen by which start-time fields are
 * non-negative, and Stop credits any chips still held.
 */
using UnityEngine;
using System.Collections.Generic;

public class BlackjackHumanPlayerTakeBetAction : BlackjackAction
{
    /// <summary>
    /// Durations are in seconds of Time.time; each phase divides elapsed time by one of them and
    /// clamps the result to 0..1.
    /// </summary>
    const float INTERCEPT_TIME = 0.3f;
    const float SLIDE_DOWN_TIME = 0.05f;
    const float SPEED_UP = 1.75f;
    const float FLY_TIME = 0.44742855f;
    const float FADE_IN_TIME = 0.37714288f;
    const float FADE_OUT_TIME = 0.37714288f;
    const float RESET_WEIGHT_TIME = 0.17142858f;
    const float BIND_TIME_TRANS = 0.34942010f/2;
    /// <summary>
    /// Stack held under m_Root, bottom chip at index 0; each newly gripped stack is inserted at the
    /// front, beneath the held chips.
    /// </summary>
    private List<Chip> m_Chips = null;
    /// <summary>
    /// Stack being approached during the hop and slide; emptied once it is merged into m_Chips.
    /// </summary>
    private List<Chip> m_RetargetChips = null;
    /// <summary>
    /// Stacks not yet gripped, in sorted order; index 0 is taken next.
    /// </summary>
    private List<List<Chip>> m_OtherChips = null;
    private PlayerBase m_Player = null;
    private IChipTray m_Tray = null;
    private Dictionary<Chip, Quaternion> m_SourceRotations = null;
    private Dictionary<Chip, float> m_Heights = null;
    private IBjDj m_BjDj = null;
    private int m_SoundCounter = 0;
    private PlayerHandsAvatar m_Avatar = null;
    private Transform m_Root = null;
    private Vector3 m_StartPos;
    private Vector3 m_EndPos;
    private Vector3 m_InterceptStart;
    private Vector3 m_InterceptStop;
    private Vector3 m_SlideDownStartPos;
    private Vector3 m_SlideDownEndPos;
    /// <summary>
    /// Each time field stays at -1 until its stage begins; LateUpdate branches on whether it is
    /// negative.
    /// </summary>
    private float m_TookChipsStartTIme = -1.0f;
    private float m_InterceptStartTIme = -1.0f;
    private float m_StartTime = -1.0f;
    private float m_StageChipsTime = -1.0f;
    private Vector3 m_TopOffset;
    private Vector3 m_RetakeTopOffset;
    /// <summary>
    /// Lets Move realign m_Root to the hands' rotation only once, on the first flight frame.
    /// </summary>
    private bool m_FirstTouch = true;
    private bool m_FadeStart = false;
    /// <summary>
    /// When set, the hands stay visible after staging and ease back toward the tray slot instead of
    /// fading out.
    /// </summary>
    private bool m_TakeAfterTake = false;
    private bool m_Aborted = false;
    private BlackjackRealDealerAnimator m_DealerAnimator = null;
    private float m_RetakeStartTime = -1.0f;
    private Vector3 m_RetakeStartPos;
    private Vector3 m_RetakeStopPos;
    /// <summary>
    /// Parent the chips had before moving under m_Root; it is taken from the last chip in the loop,
    /// so one shared parent is assumed.
    /// </summary>
    private Transform m_PrevParent = null;
    private System.Action m_OnStart = null;
    private System.Action m_OnTakeChips = null;
    private System.Action m_OnFinish = null;

    public BlackjackHumanPlayerTakeBetAction(PlayerBase _Player,
                                             PlayerHandsAvatar _Avatar,
                                             List<List<Chip>> _Chips2,
                                             IChipTray _Tray,
                                             BlackjackRealDealerAnimator _DealerAnimator,
                                             IBjDj _BjDj,
                                             bool _FadeStart,
                                             bool _TakeAfterTake,
                                             System.Action _OnStart,
                                             System.Action _OnTakeChips,
                                             System.Action _OnFinish,
                                             float _StartTimeDelay = 0.0f,
                                             float _StopTimeDelay = 0.5f)
    {
        m_OnStart = _OnStart;
        m_OnTakeChips = _OnTakeChips;
        m_OnFinish = _OnFinish;
        m_DealerAnimator = _DealerAnimator;
        m_Avatar = _Avatar;
        m_BjDj = _BjDj;
        m_Player = _Player;
        m_Tray = _Tray;
        m_OtherChips = _Chips2;
        m_FadeStart = _FadeStart;
        m_TakeAfterTake = _TakeAfterTake;
    }

    public override void Start()
    {
        // Handlers run from PlayerHandsAvatar.Update, not inside the animation event; Stop removes
        // these same subscriptions.
        m_Avatar.OnAfterTransition += OnAfterTransition;
        m_Avatar.OnTakeChips += OnTakeChips;
        m_Avatar.OnFinished += OnAnimationFinished;
        m_Avatar.OnStageChips += OnStageChips;
        // Copies each non-empty stack and clears the caller's list, so the chips are held only by
        // this action; null and empty stacks are dropped.
        List<List<Chip>> newOtherChips = new List<List<Chip>>();
        foreach (List<Chip> list in m_OtherChips)
        {
            if (list != null && list.Count > 0)
            {
                newOtherChips.Add(new List<Chip>(list));
                list.Clear();
            }
        }
        m_OtherChips = newOtherChips;
        // With nothing to take, OnStart still fires so the caller's bookkeeping runs, then the
        // action ends.
        if (m_OtherChips.Count == 0)
        {
            if (m_OnStart != null)
            {
                m_OnStart();
            }
            Pop();
            return;
        }
        // The stack that sorts first along the sideways axis from GetAvatarNormal is gripped
        // first.
        m_OtherChips.Sort(StacksOrderComparsion);
        m_Chips = m_OtherChips[0];
        m_OtherChips.RemoveAt(0);
        // The flight arc rises up to 0.6 units at its midpoint; hops between stacks rise up to 0.3
        // units.
        m_TopOffset = 0.6f * Vector3.up;
        m_RetakeTopOffset = INTERCEPT_TIME * Vector3.up;
        // Moving this temporary root, placed at the first chip's pose, moves every parented chip
        // with it; Stop destroys it.
        m_Root = new GameObject().transform;
        m_Root.transform.position = m_Chips[0].transform.position;
        m_Root.transform.rotation = m_Chips[0].transform.rotation;
        foreach (Chip chip in m_Chips)
        {
            m_PrevParent = chip.transform.parent;
            chip.transform.parent = m_Root;
        }
        m_StartPos = m_Root.transform.position;
        // Tray slot where the flight ends, fixed for the whole action.
        m_EndPos = m_Tray.GetNextPos();
        m_StartTime = Time.time;
        m_TookChipsStartTIme = -1.0f;
        m_StageChipsTime = -1.0f;
        m_InterceptStartTIme = -1.0f;
        m_RetakeStartTime = -1.0f;
        if (m_OnStart != null)
        {
            m_OnStart();
        }
        // With fade-in the hands start invisible and the take clip plays from its start;
        // LateUpdate raises alpha over FADE_IN_TIME.
        if (m_FadeStart)
        {
            m_Avatar.gameObject.SetActive(true);
            m_Avatar.SetAlpha(0.0f);
            m_Avatar.Animator.Play("PlayerTakeChips", 0, 0.0f);
        }
    }

    public override void Update()
    {

    }

    public override void LateUpdate()
    {
        // True only after staging in take-after-take mode: the flight is skipped and the avatar
        // eases toward m_EndPos until Pop.
        bool retargetEndPos = m_StageChipsTime >= 0.0f && m_TakeAfterTake;
        if (m_TookChipsStartTIme < 0.0f)
        {
            if (m_InterceptStartTIme < 0.0f)
            {
                // Binding stage: pulls the avatar root toward the stack with a weight that grows
                // from 0 to 1. Retarget applies the weight to the remaining gap on every frame, so
                // the moves compound: weight 0.5 on two frames covers 75% of the gap, and weight 1
                // snaps onto the stack.
                float retargetTIme = m_FadeStart ? FADE_IN_TIME : BIND_TIME_TRANS;
                float retargetPhase = Mathf.Clamp01((Time.time - m_StartTime) / retargetTIme);
                Retarget(retargetPhase, m_StartPos);
            }
            else
            {
                if (m_RetakeStartTime < 0.0f)
                {
                    // Hop stage: with the animator frozen by GripNext, the hands arc to just above
                    // the next stack over INTERCEPT_TIME.
                    float interceptPhase = Mathf.Clamp01((Time.time - m_InterceptStartTIme) / INTERCEPT_TIME);
                    Intercept(interceptPhase);
                    // Arc done: slide from here down to the bottom chip's position of the next
                    // stack.
                    if (Mathf.Approximately(1.0f, interceptPhase))
                    {
                        m_RetakeStartTime = Time.time;
                        m_SlideDownStartPos = m_Root.transform.position;
                        m_SlideDownEndPos = m_RetargetChips[0].transform.position;
                    }
                }
                if (m_RetakeStartTime >= 0.0f)
                {
                    // Detaches the held chips on every slide frame, so they stay put in the world
                    // while only the root and the hands move down.
                    foreach (Chip chip in m_Chips)
                    {
                        chip.transform.parent = m_PrevParent;
                    }
                    float slideDownPhase = Mathf.Clamp01((Time.time - m_RetakeStartTime) / SLIDE_DOWN_TIME);
                    Retake(slideDownPhase);
                    // Slide done: reattach the chips, resume the animator, merge the new stack
                    // beneath the held chips and grip again, which starts another hop or the
                    // flight.
                    if (Mathf.Approximately(1.0f, slideDownPhase))
                    {
                        if (m_Chips[0] != null)
                        {
                            m_BjDj.ChipsRestakeSound(m_Chips[0].gameObject);
                        }
                        foreach (Chip chip in m_Chips)
                        {
                            chip.transform.parent = m_Root;
                        }
                        m_Avatar.Animator.speed = 1.0f;
                        // The flight starts from where the slide ended.
                        m_StartPos = m_Root.transform.position;
                        foreach (Chip chip in m_RetargetChips)
                        {
                            chip.transform.parent = m_Root;
                        }
                        m_Chips.InsertRange(0, m_RetargetChips);
                        m_RetargetChips.Clear();
                        GripNext();
                    }
                }
            }
        }
        // Flight stage over FLY_TIME; it is skipped in the take-after-take return, where Retarget
        // alone places the avatar.
        if (!retargetEndPos && m_TookChipsStartTIme >= 0.0f)
        {
            float flyPhase = m_TookChipsStartTIme < 0.0f ? 0.0f : Mathf.Clamp01((Time.time - m_TookChipsStartTIme) / FLY_TIME);
            Move(flyPhase);
        }
        // Fades in before the flight when fading was requested; after staging, fades out unless
        // another take is chained.
        if (m_TookChipsStartTIme < 0.0f && m_FadeStart)
        {
            float fadePhane = Mathf.Clamp01((Time.time - m_StartTime) / FADE_IN_TIME);
            m_Avatar.SetAlpha(fadePhane);
        }
        else if (m_StageChipsTime >= 0.0f && !m_TakeAfterTake)
        {
            float fadePhane = Mathf.Clamp01((Time.time - m_StageChipsTime) / FADE_OUT_TIME);
            m_Avatar.SetAlpha(1.0f - fadePhane);
        }
        if (retargetEndPos)
        {
            // Weight drops from 1 to 0 over RESET_WEIGHT_TIME. Halfway it is 0.5, which moves the
            // avatar half the remaining way to m_EndPos on that frame. At 0 the move does nothing
            // and the action ends.
            float resetWeightTime = 1.0f - Mathf.Clamp01((Time.time - m_StageChipsTime) / RESET_WEIGHT_TIME);
            bool exit = Mathf.Approximately(0.0f, resetWeightTime);
            Retarget(resetWeightTime, m_EndPos);
            if (exit)
            {
                Pop();
            }
        }
    }

    public override void Stop()
    {
        // Restores speed in case the action ends mid-hop with the animator frozen.
        m_Avatar.Animator.speed = 1.0f;
        m_Avatar.OnAfterTransition -= OnAfterTransition;
        m_Avatar.OnTakeChips -= OnTakeChips;
        m_Avatar.OnFinished -= OnAnimationFinished;
        m_Avatar.OnStageChips -= OnStageChips;
        // Corrupted means aborted, or the player is missing or out of the game; chips are then
        // recycled without being credited to the tray.
        bool corrupted = IsCorrupted();
        // In take-after-take mode the hands stay active for the following take.
        if (corrupted || !m_TakeAfterTake)
        {
            m_Avatar.gameObject.SetActive(false);
        }
        // Chips still held, waiting or mid-grip are credited here. OnStageChips already cleared
        // the staged chips from m_Chips, so none are counted twice.
        if (m_Chips != null)
        {
            foreach (List<Chip> list in m_OtherChips)
            {
                m_Chips.AddRange(list);
            }
            if (m_RetargetChips != null && m_RetargetChips.Count > 0)
            {
                m_Chips.AddRange(m_RetargetChips);
            }
            foreach (Chip chip in m_Chips)
            {
                // Skips destroyed chips and chips already back in the store.
                if (chip != null && !chip.InStore)
                {
                    if (!corrupted)
                    {
                        m_Tray.AddChipInTheEnd(m_Player, chip.Type, false, false);
                    }
                    chip.Utilize();
                }
            }
        }
        if (m_Root != null)
        {
            // Destroys the temporary root and anything still parented under it.
            Object.DestroyImmediate(m_Root.gameObject);
        }
        if (m_OnFinish != null)
        {
            m_OnFinish();
        }
    }

    public override void Abort()
    {
        // The flag makes IsCorrupted true, so Stop hides the hands and recycles the chips without
        // crediting the tray.
        m_Aborted = true;
        Stop();
    }

    /// <summary>
    /// Takes the avatar's heading around the dealer origin in the XZ plane, 0..360 degrees from +z,
    /// and returns the horizontal axis perpendicular to it. An avatar on +z gives degree 0 and
    /// returns (1,0,0); an avatar on +x gives degree 90 and returns (0,0,-1).
    /// </summary>
    private static Vector3 GetAvatarNormal(Vector3 _Avatar, Vector3 _Center)
    {
        _Avatar.y = 0.0f;
        _Center.y = 0.0f;
        Vector3 fw = (_Avatar - _Center).normalized;
        float degree = Mathf.Acos(fw.z) * Mathf.Rad2Deg;
        float angle = Mathf.Asin(fw.x) * Mathf.Rad2Deg;
        // Acos alone covers only 0..180; the negative-x side is mapped to 180..360.
        if (angle < 0.0f)
        {
            degree = 360.0f - degree;
        }
        return Rotate(Vector3.right, -degree);
    }

    /// <summary>
    /// Orders two stacks by the x component of each bottom chip's offset from the dealer top
    /// origin, projected onto the sideways axis. The smaller value sorts first, and ties return 1.
    /// </summary>
    private int StacksOrderComparsion(List<Chip> _A, List<Chip> _B)
    {
        Vector3 avatarNormal = GetAvatarNormal(m_Avatar.Center.position,
                                               m_DealerAnimator.TopOrigin());
        Vector3 avatarProjA = Vector3.Project(_A[0].transform.position - m_DealerAnimator.TopOrigin(),
                                              avatarNormal);
        Vector3 avatarProjB = Vector3.Project(_B[0].transform.position - m_DealerAnimator.TopOrigin(),
                                              avatarNormal);
        if (avatarProjA.x < avatarProjB.x)
        {
            return -1;
        }
        return 1;
    }

    /// <summary>
    /// Rotates within the XZ plane only; the input y is dropped and the result has y = 0.
    /// </summary>
    private static Vector3 Rotate(Vector3 _Vector, float _Degree)
    {
        return new Vector3(_Vector.x * Mathf.Cos(_Degree * Mathf.Deg2Rad) - _Vector.z * Mathf.Sin(_Degree * Mathf.Deg2Rad),
                           0.0f,
                           _Vector.x * Mathf.Sin(_Degree * Mathf.Deg2Rad) + _Vector.z * Mathf.Cos(_Degree * Mathf.Deg2Rad));
    }

    /// <summary>
    /// The clip's end counts only after staging; an earlier finish event is ignored.
    /// </summary>
    private void OnAnimationFinished()
    {
        if (m_StageChipsTime >= 0.0f)
        {
            Pop();
        }

    }

    /// <summary>
    /// In take-after-take mode the action ends at the transition into the next take rather than at
    /// the clip's end.
    /// </summary>
    private void OnAfterTransition()
    {
        if (m_TakeAfterTake && m_StageChipsTime >= 0.0f)
        {
            Pop();
        }
    }

    /// <summary>
    /// Drop moment: each live held chip is credited to the tray (unless corrupted) and recycled,
    /// and m_Chips is cleared so Stop does not credit it again. m_StageChipsTime starts the
    /// fade-out or the return timing in LateUpdate.
    /// </summary>
    private void OnStageChips()
    {
        if (m_Chips != null && m_Chips.Count > 0 && m_Chips[0] != null)
        {
            m_BjDj.PutOneChipInTray(m_Chips[0].gameObject);
        }
        m_StageChipsTime = Time.time;
        foreach (Chip chip in m_Chips)
        {
            if (chip != null && !chip.InStore)
            {
                if (!IsCorrupted())
                {
                    m_Tray.AddChipInTheEnd(m_Player, chip.Type, false, false);
                }
                chip.Utilize();
            }
        }
        m_Chips.Clear();
        m_Avatar.Animator.SetBool("TakeAfterTake", m_TakeAfterTake);

    }

    /// <summary>
    /// Grip moment: plays the pick-up sound and notifies the caller, then either hops to the next
    /// stack or starts the flight.
    /// </summary>
    private void OnTakeChips()
    {
        if(m_Chips != null && m_Chips.Count > 0 && m_Chips[0] != null)
        {
            m_BjDj.ChipsInHandSound(m_Chips[0].gameObject);
        }
        if (m_OnTakeChips != null)
        {
            m_OnTakeChips();
        }
        GripNext();
    }

    /// <summary>
    /// Runs after each grip; shadows are turned off on the chips being carried.
    /// </summary>
    private void GripNext()
    {
        DisableShadows(m_Chips);
        if(m_OtherChips != null && m_OtherChips.Count > 0)
        {
            m_RetargetChips = m_OtherChips[0];
            m_OtherChips.RemoveAt(0);
            m_Avatar.Animator.speed = 0.0f;
            m_InterceptStartTIme = Time.time;
            m_InterceptStart = m_Root.transform.position;
            // The hop target is just above the top chip (last index) of the next stack.
            m_InterceptStop = m_RetargetChips[m_RetargetChips.Count - 1].transform.position + 0.03f * Vector3.up;
            // Reset so that LateUpdate runs the hop before the slide.
            m_RetakeStartTime = -1.0f;
        }
        else
        {
            m_TookChipsStartTIme = Time.time;
        }
    }

    private void DisableShadows(List<Chip> _Chips)
    {
        foreach (Chip chip in _Chips)
        {
            if (chip != null && !chip.InStore)
            {
                chip.EnableShadow(false);
            }
        }
    }

    /// <summary>
    /// Moves the avatar root by a fraction of the remaining offset: weight 0 leaves it in place,
    /// weight 1 snaps it to the target.
    /// </summary>
    private void Retarget(float _Weight, Vector3 _Target)
    {
        Vector3 dp = _Target - m_Avatar.Root.position;
        m_Avatar.Root.position += _Weight * dp;
    }

    private void Retake(float _Phase)
    {
        m_Root.transform.position = Vector3.Lerp(m_SlideDownStartPos, m_SlideDownEndPos, _Phase);
        m_Avatar.Root.transform.position = m_Root.transform.position;
    }

    private void Intercept(float _Phase)
    {
        // Triangle bump that is 0 at phases 0 and 1 and peaks at 1 at phase 0.5; phase 0.25 gives
        // 0.5.
        float helpHeight = 1.0f - Mathf.Abs((_Phase - 0.5f) * 2.0f);
        m_Root.transform.position = Vector3.Lerp(m_InterceptStart, m_InterceptStop, _Phase) + m_RetakeTopOffset * helpHeight;
        m_Avatar.Root.transform.position = m_Root.transform.position;
    }

    private void Move(float _Phase)
    {
        // First flight frame: detach the chips, align the root to the hands' rotation and reattach
        // them. The chips keep their world pose, and later root rotations turn them with the
        // hands.
        if (m_FirstTouch)
        {
            m_FirstTouch = false;
            List<Transform> tempChipList = new List<Transform>();
            foreach (Transform chip in m_Root)
            {
                tempChipList.Add(chip);
            }
            foreach (Transform chip in tempChipList)
            {
                chip.transform.parent = null;
            }
            m_Root.transform.rotation = m_Avatar.Root.transform.rotation;
            foreach (Transform chip in tempChipList)
            {
                chip.transform.parent = m_Root;
            }
        }
        // Once staged, the chips travel flat with no arc.
        float helpHeight = m_StageChipsTime >= 0.0f
                         ? 0.0f
                         : 1.0f - Mathf.Abs((_Phase - 0.5f) * 2.0f);
        m_Root.transform.position = Vector3.Lerp(m_StartPos, m_EndPos, _Phase) + m_TopOffset * helpHeight;
        m_Root.transform.rotation = m_Avatar.Root.transform.rotation;
        m_Avatar.Root.transform.position = m_Root.transform.position;
    }

    /// <summary>
    /// True when aborted, when the player reference is null, or when the player is no longer in the
    /// game.
    /// </summary>
    private bool IsCorrupted()
    {
        return m_Aborted || m_Player == null || !m_Player.InGame();
    }
}
