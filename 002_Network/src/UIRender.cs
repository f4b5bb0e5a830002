/*
 * Keeps the registered root UI groups sorted by priority and dispatches input to them each frame.
 * It also holds shared state: styles loaded from skins, font metrics, reference-counted materials,
 * and hot and focus control ids. Most of this state is static, and OnDestroy clears the groups,
 * styles, materials, fonts and queued events. Each LateUpdate merges injected events and checks
 * for screen changes. It then turns mouse and two-finger touch input into events, dispatches the
 * queued events, and optimizes the scene when a group change has reset that step. Init must run
 * before font metrics are requested.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

[AddComponentMenu("UI/Render")]
public class UIRender : MonoBehaviour
{
    /// <summary>
    /// Subscribers run from LateUpdate when fullscreen mode or the UICamera screen size differs
    /// from the last snapshot.
    /// </summary>
    public static event
        Action OnUpdateScreen
    {
        add { m_OnUpdateScreenCallbacks.Event += value; }
        remove { m_OnUpdateScreenCallbacks.Event -= value; }
    }

    /// <summary>
    /// Forwarded from Font.textureRebuilt with the font whose texture was rebuilt.
    /// </summary>
    public static event
        Action<Font> OnUpdateFontTexture
    {
        add { m_FontEventList.Event += value; }
        remove { m_FontEventList.Event -= value; }
    }

    /// <summary>
    /// A registered root group with its priority; GroupID comes from a static counter that grows
    /// with every registration, so it breaks priority ties in registration order.
    /// </summary>
    class GroupDescr
    {
        private static long GlobalGroupID = 0;

        public UINode Group;
        public UIPriority Priority;
        public long GroupID;

        public GroupDescr(UINode _Group, UIPriority _Priority)
        {
            Group = _Group;
            Priority = _Priority;
            GroupID = GlobalGroupID++;
        }
    }

    private static UIRender m_instance;

    /// <summary>
    /// Two-finger gesture thresholds, compared against the movement of the touch midpoint in screen
    /// pixels.
    /// </summary>
    const float MAX_TAP_DEVIATION = 10f;
    const float MIN_SWIPE_DISTANCE = 50f;
    const float SCROLL_SPEED = 5f;

    private static CustomEventList     m_OnUpdateScreenCallbacks   = new CustomEventList();
    private static CustomEventList<Font> m_FontEventList = new CustomEventList<Font>();
    private static List<UIMaterial>   m_Materials         = new List<UIMaterial>();
    private static int                m_HotControl        = 0;
    private static int                m_FocusControl      = 0;

    /// <summary>
    /// Events queued for dispatch this frame; InjectEvent adds to m_InjectEvents instead, and
    /// LateUpdate moves those here at its start.
    /// </summary>
    private static List<UIEvent>      m_EventList         = new List<UIEvent>();
    private static List<UIEvent>      m_InjectEvents      = new List<UIEvent>();

    [SerializeField]
    private List<FontMetrics> m_FontMetrics;
    [SerializeField]
    private FontMetrics m_DefaultFontMetrics;
    [SerializeField]
    private FontMetrics m_GlyphFontMetrics;
    [SerializeField]
    private bool m_Logging;
    [SerializeField]
    private bool m_CanEditing;

    private Texture2D m_TexClip;
    private UISkin[] m_Skins;

    private static List<GroupDescr> m_Groups = new List<GroupDescr>();

    private static bool m_Optimized = false;

    private static Dictionary<string, UIStyle> m_Styles = new Dictionary<string, UIStyle>();

    private static HashSet<Font> m_UsedFonts = new HashSet<Font>();

    private bool m_IsTwoFingerTouchBegun = false;
    private Vector2 m_TwoFingerGestureStartPoint = Vector2.zero;
    private Vector2 m_TwoFingerGestureDelta;

    private static int m_UniqueID = 0;

    private bool m_ScreenFull;
    private int m_ScreenWidth;
    private int m_ScreenHeight;


    /// <summary>
    /// Found with FindObjectOfType on first use, or once the cached one is destroyed, and then
    /// cached.
    /// </summary>
    public static UIRender instance
    {
        get
        {
            if (m_instance == null)
            {
                m_instance = GameObject.FindObjectOfType<UIRender>();
            }
            return m_instance;
        }
    }

    /// <summary>
    /// Sums the texture sizes of the fonts referenced by styles collected in Init.
    /// </summary>
    public static int TotalFontSize
    {
        get
        {
            int FontsSize = 0;
            foreach(var Font in m_UsedFonts)
            {
                FontsSize += Utility.CalculateTextureSizeBytes(Font.material.mainTexture, true);
            }
            return FontsSize;
        }
    }

    public static int HotControl
    {
        get
        {
            return m_HotControl;
        }
        set
        {
            m_HotControl = value;
        }
    }

    public static int FocusControl
    {
        get
        {
            return m_FocusControl;
        }
        set
        {
            m_FocusControl = value;
        }
    }

    public bool Logging
    {
        get
        {
            return m_Logging;
        }
        set
        {
            m_Logging = value;
        }
    }

    /// <summary>
    /// Each read returns the current value and then advances it, so successive reads give 0, 1, 2
    /// and so on.
    /// </summary>
    public static int UniqueID
    {
        get
        {
            return m_UniqueID++;
        }
    }

    public static Texture2D TexClip
    {
        get
        {
            return instance.m_TexClip;
        }
    }

    private void Awake()
    {
        Font.textureRebuilt += UpdateFontTexture;
        m_ScreenFull = Screen.fullScreen;
        m_ScreenWidth = UICamera.GetScreenWidth();
        m_ScreenHeight = UICamera.GetScreenHeight();
        // The cast yields null if the Resources asset TexClip is missing or is not a Texture2D.
        m_TexClip = Resources.Load("TexClip") as Texture2D;
    }

    /// <summary>
    /// Because these collections are static, clearing them means a later instance starts without
    /// the old groups, styles, materials and fonts.
    /// </summary>
    private void OnDestroy()
    {
        Font.textureRebuilt -= UpdateFontTexture;
        m_Materials.Clear();
        m_EventList.Clear();
        m_Groups.Clear();
        m_Styles.Clear();
        m_UsedFonts.Clear();
    }

    private bool m_LockKeyboard = false;
    private UIScaleFactor? m_PreviousSF = null;

    private void LateUpdate()
    {
        // Добавим искусственные события
        m_EventList.AddRange(m_InjectEvents);
        // Clearing right after the merge stops an injected event from being dispatched on two
        // frames.
        m_InjectEvents.Clear();

        if(m_ScreenFull != Screen.fullScreen ||
            m_ScreenWidth != UICamera.GetScreenWidth() ||
            m_ScreenHeight != UICamera.GetScreenHeight())
        {
            // m_PreviousSF stays null until Init or a screen change records it, so without Init
            // the first change only records the factor. A later change to a different factor
            // empties the runtime atlases.
            if(m_PreviousSF != null && m_PreviousSF != UICamera.scaleFactor)
            {
                // trash all runtime atlases
                UIRuntimeAtlas.DefragmentateAtlases(true);
            }

            m_PreviousSF = UICamera.scaleFactor;
            m_ScreenFull = Screen.fullScreen;
            m_ScreenWidth = UICamera.GetScreenWidth();
            m_ScreenHeight = UICamera.GetScreenHeight();

            m_OnUpdateScreenCallbacks.InvokeEvent();
        }


        // The back button is queued as an Escape keyboard event, so it is dispatched with the
        // queue after this frame's pointer events.
        if (Input.GetKeyDown(AppConfig.REGION_SETTINGS.BackButton))
        {
            m_EventList.Add(new UIEvent()
            {
                KeyCode     = KeyCode.Escape,
                Type        = UIEventType.Input,
                SourceType  = UIEventSource.Keyboard
            });
        }

        HandleTwoFingerGestures();

        // Mouse handling runs only in frames where the right button is not pressed, held or
        // released; the left button is checked inside.
        if (IsOnlyLeftMouseButtonActive())
        {
            // Positions are converted to world space by the UI camera, so Delta on move events is
            // in world units.
            Vector2 mousePosition = UICamera.instance.GetComponent<Camera>().ScreenToWorldPoint(Input.mousePosition);

            if (Input.GetMouseButtonDown(0))
            {
                ProcessEvent(new UIEvent()
                {
                    Type        = UIEventType.TouchDown,
                    Position    = mousePosition,
                    SourceType  = UIEventSource.Touch
                });
                m_HasTouch = true;
            }

            if (m_HasTouch)
            {
                // A move is sent only while the button is held and the position differs from last
                // frame's; Delta is the current position minus the previous one.
                if (Input.GetMouseButton(0) && !Mathf.Approximately(0, Vector2.Distance(m_PrevPos, mousePosition)))
                {
                    ProcessEvent(new UIEvent()
                    {
                        Type        = UIEventType.TouchMove,
                        Position    = mousePosition,
                        Delta       = mousePosition - m_PrevPos,
                        SourceType  = UIEventSource.Touch
                    });
                }

                if (Input.GetMouseButtonUp(0))
                {
                    ProcessEvent(new UIEvent()
                    {
                        Type        = UIEventType.TouchUp,
                        Position    = mousePosition,
                        SourceType  = UIEventSource.Touch
                    });
                    m_HasTouch = false;
                }
            }

            m_PrevPos = mousePosition;
        }
        else if (m_HasTouch)
        {
            // When the right button becomes involved during a touch, the touch is closed with a
            // TouchUp at (-1000, -1000), so groups still receive an end for the touch they saw
            // begin.
            ProcessEvent(new UIEvent()
            {
                Type        = UIEventType.TouchUp,
                Position    = new Vector2(-1000, -1000), 
                SourceType  = UIEventSource.Touch
            });
            m_HasTouch = false;
        }

        // Генерация UIEvent'а и его отправка в стек
        foreach (var item in m_EventList)
        {
            ProcessEvent(item);
        }

        m_EventList.Clear();

        // Does nothing unless a group registration, unregistration or ResetOptimizations has
        // cleared the flag since the last run.
        OptimizeScene();
    }

    /// <summary>
    /// Combines the Check flag into the given type by bitwise OR and dispatches the event at once
    /// rather than through the queue.
    /// </summary>
    public void Check(Vector2 _Crd, UIEventType _Event)
    {
        UIEventType TotalEvent = _Event | UIEventType.Check;
        UIEvent e = new UIEvent()
        {
            Type = TotalEvent,
            Position = _Crd
        };
        ProcessEvent(e);
    }

    /// <summary>
    /// Styles come from every UISkin under Resources/Skins; the first style seen for a name wins,
    /// and later ones are logged and skipped.
    /// </summary>
    public void Init()
    {
        m_Skins = Resources.LoadAll<UISkin>("Skins");

        // Собираем все исользуемые шрифты
        foreach (var Skin in m_Skins)
        {
            Print.Log("Loaded skin: " + Skin.name);
            foreach (var Style in Skin.Styles)
            {
                if (!m_Styles.ContainsKey(Style.Name))
                {
                    m_Styles[Style.Name] = Style;
                    // Missing states are filled with empty ones, so callers can read any of the
                    // three without null checks.
                    if (Style.StateNormal == null)
                    {
                        Style.StateNormal = new UIStyleState();
                    }
                    if (Style.StateActive == null)
                    {
                        Style.StateActive = new UIStyleState();
                    }
                    if (Style.StateHover == null)
                    {
                        Style.StateHover = new UIStyleState();
                    }

                    if (Style.Font != null)
                    {
                        m_UsedFonts.Add(Style.Font);
                    }
                }
                else
                {
                    Print.LogError(string.Format("Duplicate style \"{0}\" in skin: \"{1}\"", Style.Name, Skin.name));
                }
            }
        }

        // Dictionary.Add throws if two entries name the same TargetFont; null entries are skipped.
        m_FontMetricsMap = new Dictionary<Font, FontMetrics>();
        foreach (var FontDescriptor in m_FontMetrics)
        {
            if (FontDescriptor == null)
                continue;

            m_FontMetricsMap.Add(FontDescriptor.TargetFont, FontDescriptor);
        }

        // Refreshing the snapshot here stops the next LateUpdate from treating startup as a screen
        // change.
        m_ScreenFull = Screen.fullScreen;
        m_ScreenWidth = UICamera.GetScreenWidth();
        m_ScreenHeight = UICamera.GetScreenHeight();
        m_PreviousSF = UICamera.scaleFactor;
    }

    public static void ResetOptimizations()
    {
        m_Optimized = false;
    }

    public static UIStyle GetStyle(string _Name)
    {
        if (m_Styles.ContainsKey(_Name))
        {
            return m_Styles[_Name];
        }

        Print.LogError("Cannot find style: " + _Name);
        return null;
    }

    private static Dictionary<Font, FontMetrics> m_FontMetricsMap;

    /// <summary>
    /// Fonts without an entry fall back to the default metrics set in the inspector;
    /// m_FontMetricsMap is created in Init, so this must not run before Init.
    /// </summary>
    public static FontMetrics GetFontMetrics(Font _Font)
    {
        FontMetrics FontDescriptor;
        if (!m_FontMetricsMap.TryGetValue(_Font, out FontDescriptor))
        {
            FontDescriptor = instance.m_DefaultFontMetrics;
        }

        return FontDescriptor;
    }

    public static FontMetrics GetGlyphMetrics()
    {
        return (instance.m_GlyphFontMetrics != null) ?
            instance.m_GlyphFontMetrics :
            instance.m_DefaultFontMetrics;
    }

    public static bool IsGroup(UINode _Group)
    {
        return m_Groups.Find(obj => _Group.IsEqual(obj.Group)) != null;
    }

    /// <summary>
    /// Only parentless nodes can be groups, and a node that is already registered is ignored.
    /// Registering resets the hot control and calls Create with the rect. It then resorts the
    /// groups, which marks the scene for re-optimization.
    /// </summary>
    public static void RegisterGroup(UINode _Group, Rect _Rect, UIPriority _Priority)
    {
        if (m_Groups.Find(obj => _Group.IsEqual(obj.Group)) == null)
        {
            if (_Group.Parent.IsNotNULL())
            {
                Print.LogError("Cant register " + _Group.Name + " group with parent UINode");
                return;
            }

            m_HotControl = 0;

            if(_Group is MonoBehaviour)
            {
                _Group.gameObject.layer = Layers.UI; // Hack!!! Debug
            }

            m_Groups.Add(new GroupDescr(_Group, _Priority));
            _Group.Create(_Rect);
            ResortNodes();
        }
    }

    public static void UnregisterGroup(UINode _Group)
    {
        m_Groups.RemoveAll(obj => obj.Group.IsEqual(_Group));
        ResortNodes();
    }

    /// <summary>
    /// Decrements the count and drops the material from the shared list once the count reaches
    /// zero; null is ignored. A material returned to two callers needs two calls here before it is
    /// removed.
    /// </summary>
    public static void DeallocMaterial(UIMaterial _Descr)
    {
        if (_Descr == null)
            return;
        _Descr.References -= 1;
        if (_Descr.References == 0)
        {
            m_Materials.Remove(_Descr);
        }

        if (instance != null && instance.Logging == true)
        {
            Print.Log("Dealloc material, materials qty = " + m_Materials.Count);
        }
    }

    /// <summary>
    /// When IsSame finds a match, the existing material is returned with its count raised, in place
    /// of the one passed. An unmatched material is added with References left as given, so its
    /// starting count is whatever the caller set.
    /// </summary>
    public static UIMaterial AllocMaterial(UIMaterial _Material)
    {
        foreach (var Mat in m_Materials)
        {
            if (Mat.IsSame(_Material))
            {
                Mat.References++;
                return Mat;
            }
        }

        m_Materials.Add(_Material);

        if (instance != null && instance.Logging == true)
        {
            Print.Log("Alloc material, materials qty = " + m_Materials.Count);
        }
        return _Material;
    }

    /// <summary>
    /// Returns the live list, so any change the caller makes alters the shared set.
    /// </summary>
    public static List<UIMaterial> GetMaterials()
    {
        return m_Materials;
    }

    /// <summary>
    /// Gives every non-null style an empty state wherever one is missing.
    /// </summary>
    public static void ValidateSkin(UISkin _Skin, bool _OverwriteSprites = true)
    {
        foreach (var Style in _Skin.Styles)
        {
            if (Style == null)
                continue;

            if (Style.StateNormal == null)
            {
                Style.StateNormal = new UIStyleState();
            }
            if (Style.StateHover == null)
            {
                Style.StateHover = new UIStyleState();
            }
            if (Style.StateActive == null)
            {
                Style.StateActive = new UIStyleState();
            }
        }
    }

    public static void OptimizeScene()
    {
        if (m_Optimized == true)
            return;

        m_Optimized = true;

        // GlobalIndex is passed by reference through the groups in sorted order, so each group
        // continues the numbering where the previous one stopped.
        int GlobalIndex = 0;
        foreach (var Node in m_Groups)
        {
            Node.Group.Optimize(ref GlobalIndex);
        }
    }

    private static void UpdateFontTexture(Font _Font)
    {
        m_FontEventList.InvokeEvent(_Font);
    }

    public void InjectEvent(UIEvent _Event)
    {
        m_InjectEvents.Add(_Event);
    }

    /// <summary>
    /// Sorts by ascending priority, then by GroupID, so the highest priority group ends up last
    /// and, among equal priorities, the latest registered one does.
    /// </summary>
    private static void ResortNodes()
    {
        m_Groups.Sort((x, y) =>
        {
            if (x.Priority > y.Priority)
            {
                return 1;
            }
            else if (x.Priority < y.Priority)
            {
                return -1;
            }
            else if (x.GroupID > y.GroupID)
            {
                return 1;
            }
            else if (x.GroupID < y.GroupID)
            {
                return -1;
            }

            return 0;
        });
        m_Optimized = false;
    }

    private void ProcessEvent(UIEvent _Event)
    {
        // Iterating over a copy lets a handler register or unregister groups during dispatch.
        // Walking from the end gives the highest priority group the first chance at each event.
        var Nodes = new List<GroupDescr>(m_Groups);
        for (int i = Nodes.Count - 1; i >= 0; i--)
        {
            Nodes[i].Group.ProcessEvent(_Event);
        }
        _Event.Log();
    }

    /// <summary>
    /// While two or more touches are down, the first frame records the midpoint of the first two
    /// and later frames update the delta from it. When fewer touches remain, a delta under 10
    /// pixels sends a tap and one over 50 sends a swipe. A delta between those sends nothing.
    /// </summary>
    private void HandleTwoFingerGestures()
    {
        // Two finger gesture.
        if (Input.touchCount < 2)
        {
            if (m_IsTwoFingerTouchBegun)
            {
                // The gesture was a very short tap with two fingers.
                if (m_TwoFingerGestureDelta.magnitude < MAX_TAP_DEVIATION)
                {
                    // The event position is the start midpoint converted to world space, while the
                    // swipe Delta stays in screen pixels.
                    var mousePosition = UICamera.Camera.ScreenToWorldPoint(m_TwoFingerGestureStartPoint);

                    ProcessEvent(new UIEvent()
                    {
                        Type = UIEventType.TwoFingerTap,
                        Position = mousePosition,
                        SourceType = UIEventSource.Touch
                    });
                }

                // The gesture was a long enough to be a swipe.
                if (m_TwoFingerGestureDelta.magnitude > MIN_SWIPE_DISTANCE)
                {
                    var swipeDirection = GetSwipeDirection(m_TwoFingerGestureDelta);
                    var mousePosition = UICamera.Camera.ScreenToWorldPoint(m_TwoFingerGestureStartPoint);

                    ProcessEvent(new UIEvent()
                    {
                        Type = UIEventType.TwoFingerSwipe,
                        Position = mousePosition,
                        Delta = m_TwoFingerGestureDelta,
                        Direction = swipeDirection,
                        SourceType = UIEventSource.Touch
                    });
                }

                m_IsTwoFingerTouchBegun = false;
                m_TwoFingerGestureStartPoint = Vector2.zero;
            }
        }
        else
        {
            var touch0 = Input.GetTouch(0);
            var touch1 = Input.GetTouch(1);

            if (!m_IsTwoFingerTouchBegun)
            {

                m_IsTwoFingerTouchBegun = true;
                m_TwoFingerGestureStartPoint = GetTwoFingerTouchMidpoint(touch0, touch1);

            }
            else
            {
                var point = GetTwoFingerTouchMidpoint(touch0, touch1);
                m_TwoFingerGestureDelta = point - m_TwoFingerGestureStartPoint;
            }
        }
    }

    /// <summary>
    /// Returns the first direction within 30 degrees of the delta, checked in the order up, down,
    /// right, left. For example, (10, 100) is about 6 degrees from up and gives Up, while (40, 40)
    /// is 45 degrees from both axes and gives None.
    /// </summary>
    private UIEventDirection GetSwipeDirection(Vector2 _Delta)
    {
        var direction = UIEventDirection.None;

        if (Math.Abs(Vector2.Angle(Vector2.up, _Delta)) < 30f)
        {
            direction = UIEventDirection.Up;

        }
        else if (Math.Abs(Vector2.Angle(-Vector2.up, _Delta)) < 30f)
        {
            direction = UIEventDirection.Down;

        }
        else if (Math.Abs(Vector2.Angle(Vector2.right, _Delta)) < 30f)
        {
            direction = UIEventDirection.Right;

        }
        else if (Math.Abs(Vector2.Angle(-Vector2.right, _Delta)) < 30f)
        {
            direction = UIEventDirection.Left;
        }

        return direction;
    }

    private Vector2 GetTwoFingerTouchMidpoint(Touch _Touch1, Touch _Touch2)
    {
        var point = Vector2.Lerp(_Touch1.position, _Touch2.position, 0.5f);

        return point;
    }

    private bool IsOnlyLeftMouseButtonActive()
    {
        return !Input.GetMouseButtonDown(1) &&
                !Input.GetMouseButtonUp(1) &&
                !Input.GetMouseButton(1);
    }

    private void LockKeyboard(bool _Value)
    {
        m_LockKeyboard = _Value;
    }

    /// <summary>
    /// The last world-space mouse position seen while the right button was idle, and whether a
    /// TouchDown has been sent without its TouchUp.
    /// </summary>
    private Vector2 m_PrevPos = Vector2.zero;        
    private bool m_HasTouch = false;
}
