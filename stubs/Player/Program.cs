// Stand-in for Unity's player and the game's first scene: it creates the objects the first scene
// holds, in the order they need one another, and runs the stand-in engine's frame loop until the
// game quits (Player [--tap ID | --tap2 ID | --type TEXT | --key NAME]...: see Finger). GameManager's Start then sets the game going
// (SDKs, UI, multiview, login screen).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class Program
{
    public static void Main(string[] _Args)
    {
        for (int i = 0; i + 1 < _Args.Length; i += 2)
        {
            if (_Args[i] == "--tap" || _Args[i] == "--tap2" || _Args[i] == "--type" || _Args[i] == "--key")
            {
                Finger.Taps.Enqueue(_Args[i] == "--tap" ? _Args[i + 1] : _Args[i] + " " + _Args[i + 1]);
            }
        }

        // The log first, so that everything after it (also from the network thread) is recorded.
        GameObject log = CreateObject("LogManager", typeof(LogManager));
        if (SettingsAskForLogging())
        {
            // As the first scene's message would: EnableLogging is private to LogManager.
            log.SendMessage("EnableLogging");
        }

        // The UI: the camera first, since UIRender reads the screen size from it when it wakes.
        // It is orthographic, one unit a pixel, the screen's lower left corner at the origin.
        GameObject uiCamera = CreateObject("UICamera", typeof(Camera));
        Camera camera = uiCamera.GetComponent<Camera>();
        camera.orthographic = true;
        camera.orthographicSize = Screen.height * 0.5f;
        uiCamera.transform.position = new Vector3(Screen.width * 0.5f, Screen.height * 0.5f, -10f);
        uiCamera.AddComponent<UICamera>();
        CreateObject("UIRender", typeof(UIRender), typeof(UIPool));
        CreateObject("DialogManager", typeof(DialogManager));
        CreateObject("MultiviewManager", typeof(MultiviewManager));

        // EventManager is internal to the game's code, so it is added by its type's name.
        CreateObject("EventManager", typeof(GameManager).Assembly.GetType("EventManager", true));

        GameObject social = CreateObject("SocialManager", typeof(TangoSocialManager));
        SocialManager.Instance = social.GetComponent<TangoSocialManager>();

        CreateObject("GameClient", typeof(GameClient));
        CreateObject("GameManager", typeof(GameManager));

        CreateObject("Finger", typeof(Finger));
        SceneManager.sceneLoaded += OnSceneLoaded;
        Placeholders.AddResources();
        // The system closing the app (a kill, the end of a timeout) keeps its PlayerPrefs, as Unity does when Android pauses it.
        s_Closing = System.Runtime.InteropServices.PosixSignalRegistration.Create(System.Runtime.InteropServices.PosixSignal.SIGTERM, _Context => PlayerPrefs.Save());

        PlayerLoop.Run();
    }

    /// <summary>Kept so the SIGTERM handler stays registered.</summary>
    private static System.Runtime.InteropServices.PosixSignalRegistration s_Closing;

    /// <summary>
    /// A GameObject kept across scene loads, holding these components (added in order; each wakes as
    /// it is added).
    /// </summary>
    private static GameObject CreateObject(string _Name, params Type[] _Components)
    {
        GameObject go = new GameObject(_Name);
        UnityEngine.Object.DontDestroyOnLoad(go);
        foreach (Type component in _Components)
        {
            go.AddComponent(component);
        }
        return go;
    }

    /// <summary>
    /// The settings file's ENABLE_LOGGING (1 turns the log on).
    /// </summary>
    private static bool SettingsAskForLogging()
    {
        TextAsset settings = Resources.Load(Project.PROJECT_FILE_NAME) as TextAsset;
        return settings != null && XDocument.Parse(settings.text).Root.GetBoolValue("ENABLE_LOGGING", false);
    }

    public static void OnSceneLoaded(Scene _Scene, LoadSceneMode _Mode)
    {
        if (_Scene.name == SceneTableLoader.SCENE_NAME)
        {
            CreateTableSceneObjects();
        }
    }

    /// <summary>
    /// Creates what the "Table" scene holds (its SceneTable and the table's objects), as Unity would
    /// on loading that scene.
    /// </summary>
    private static void CreateTableSceneObjects()
    {
        // The blackjack table: a UI node the loader finds (SceneTable) and attaches to its slot.
        new GameObject("Blackjack").AddComponent<Blackjack>();

        // The camera rig (TableSetupAnimator): its Animation holds no clips, so views switch at once.
        GameObject camera = new GameObject("GUICamera");
        camera.AddComponent<Animation>();
        camera.AddComponent<GUICamera>();
        Child(camera, "Camera").gameObject.AddComponent<Camera>();
        // It stands behind the players' side of the table, so the three seats are in view.
        camera.transform.position = new Vector3(0f, 1f, -3f);

        CreateTableSetup();
        CreateDealerAnimator();
        CreateDealer();

        // Rendering systems and sounds.
        GameObject shadows = new GameObject("ShadowSystem");
        shadows.AddComponent<Camera>();
        shadows.AddComponent<ShadowSystem>();
        GameObject prerender = new GameObject("PrerenderSystem");
        PrerenderSystem prerenderSystem = prerender.AddComponent<PrerenderSystem>();
        SetField(prerenderSystem, "m_MainCamera", camera.GetComponentInChildren<Camera>());
        SetField(prerenderSystem, "m_PrerenderCamera", Child(prerender, "PrerenderCamera").gameObject.AddComponent<Camera>());
        new GameObject("LightSystem").AddComponent<LightSystem>();
        Placeholders.Sounds(new GameObject("Sounds").AddComponent<BlackjackSoundStore>(), Placeholders.BLACKJACK_SOUNDS);
        CreateBetDeskInfo();
    }

    /// <summary>
    /// The min/max bet sign: its Desk_Info board and, as its camera prefab (inactive), the
    /// composition that is rendered onto the board: DeskInfoCamera and the three labels.
    /// </summary>
    private static void CreateBetDeskInfo()
    {
        BetDeskInfoBlackjack sign = new GameObject("BetDeskInfo").AddComponent<BetDeskInfoBlackjack>();
        Child(sign.gameObject, "Desk_Info").gameObject.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Diffuse"));
        GameObject prefab = new GameObject("DeskInfoComposition");
        prefab.SetActive(false);
        Child(prefab, "DeskInfoCamera").gameObject.AddComponent<Camera>();
        GameObject labels = Child(prefab, "DeskInfoObjects").gameObject;
        foreach (string label in new[] { "MaxBetLabel", "MinBetLabel", "BetsLabel" })
            Child(labels, label).gameObject.AddComponent<TextMesh>();
        SetField(sign, "m_CameraPrefab", prefab);
    }

    /// <summary>
    /// The table layout: three seats (chip tray, insurance spots, one hand place or two after a
    /// split, each with card, score and three stack places), the tray slot layout, ten dealer
    /// trays and the dealer's points.
    /// </summary>
    private static void CreateTableSetup()
    {
        GameObject go = new GameObject("TableSetup");
        BlackjackTableSetup setup = go.AddComponent<BlackjackTableSetup>();
        TrayPositions master = Child(go, "TrayMaster").gameObject.AddComponent<TrayPositions>();
        master.Trays = new TrayChips[3];
        setup.TrayMaster = master;
        setup.PlayerPlaces = new BlackjackTableSetup.PlayerPlace[3];
        for (int i = 0; i < 3; i++)
        {
            Transform seat = Child(go, "Place" + i);
            seat.position = new Vector3(i - 1f, 0f, -1f);
            master.Trays[i] = new TrayChips { Chips = new ChipPos[20] };
            for (int c = 0; c < 20; c++)
                master.Trays[i].Chips[c] = new ChipPos { Position = seat.position + new Vector3(c * 0.03f, 0f, -0.3f), Rotation = Quaternion.identity };
            setup.PlayerPlaces[i] = new BlackjackTableSetup.PlayerPlace
            {
                TrayPlace = Child(seat.gameObject, "Tray").gameObject.AddComponent<ChipTrayBlackjack>(),
                Insurance = Child(seat.gameObject, "Insurance"),
                InsurancePay = Child(seat.gameObject, "InsurancePay"),
                Hands = new BlackjackTableSetup.HandPlace[][] { new[] { HandPlace(seat, "Hand") }, new[] { HandPlace(seat, "HandRight"), HandPlace(seat, "HandLeft") } }
            };
        }
        for (int i = 0; i < 10; i++)
            setup.DealerTrays.Add(Child(go, "DealerTray" + i).gameObject.AddComponent<BlackjackDealerTray>());
        setup.DealersHand = Child(go, "DealersHand");
        setup.DealerCardUpPoint = Child(go, "DealerCardUpPoint");
        setup.UpPlayerPoint = Child(go, "UpPlayerPoint");
        setup.DealerScoresPlace = Child(go, "DealerScoresPlace");
        setup.Shoose = Child(go, "Shoe");
        setup.DeckBox = Child(go, "DeckBox");
    }

    private static BlackjackTableSetup.HandPlace HandPlace(Transform _Seat, string _Name)
    {
        Transform hand = Child(_Seat.gameObject, _Name);
        return new BlackjackTableSetup.HandPlace
        {
            CardPlace = Child(hand.gameObject, "Cards"),
            ScoresPlace = Child(hand.gameObject, "Scores"),
            StackPlaces = new[] { Child(hand.gameObject, "Bet"), Child(hand.gameObject, "Double"), Child(hand.gameObject, "Win") }
        };
    }

    /// <summary>
    /// The dealer animator with its card store, chip store, the players' hand avatars and the
    /// card places Card{place}{hand}_{slot} (place 4 is the dealer, whose slots also have a
    /// Closed place).
    /// </summary>
    private static void CreateDealerAnimator()
    {
        GameObject go = new GameObject("DealerAnimator");
        Placeholders.CardStatuses(go.AddComponent<BlackjackRealDealerAnimator>());

        BlackjackCardStore cards = go.AddComponent<BlackjackCardStore>();
        GameObject animationCard = new GameObject("AnimationCard");
        animationCard.SetActive(false);
        Child(animationCard, "Card_SkinMesh_01").gameObject.AddComponent<SkinnedMeshRenderer>();
        Child(animationCard, "bn_Card_Root_02");
        SetField(cards, "AnimationCard", animationCard.AddComponent<Animation>());
        SetField(cards, "m_MaterialFace", new Material(Shader.Find("Diffuse")));
        SetField(cards, "m_MaterialBack", new Material(Shader.Find("Diffuse")));
        cards.StaticCardMesh = new Mesh();
        cards.MaterialCardSet = new Material(Shader.Find("Diffuse"));

        GameObject chips = Child(go, "ChipStore").gameObject;
        ChipStoreBlackjack store = chips.AddComponent<ChipStoreBlackjack>();
        GameObject label = new GameObject("ChipLabel");
        label.AddComponent<TextMesh>();
        label.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Diffuse"));
        SetField(store, "m_ChipLabel", label);
        SetField(store, "m_ChipShadow", Placeholders.ChipShadow());
        foreach (string mesh in new[] { "m_ChipMesh", "m_ChipSmallMesh", "m_StackPrefab", "m_TrayStackPrefab" })
            SetField(store, mesh, new Mesh());
        foreach (string material in new[] { "m_ChipMaterial", "m_FakeChipMaterial", "m_StackMaterial", "m_TrayStackMaterial" })
            SetField(store, material, new Material(Shader.Find("Diffuse")));
        SetField(store, "m_LabelShader", Shader.Find("Diffuse"));

        GameObject hands = Child(go, "PlayerHands").gameObject;
        for (int i = 0; i < 3; i++)
        {
            GameObject avatar = Child(hands, "Hands" + i).gameObject;
            avatar.AddComponent<Animator>().runtimeAnimatorController = Placeholders.HandsController();
            Child(avatar, "Center");
            Child(avatar, "AvatarRoot");
            Child(avatar, "AvatarHand_L").gameObject.AddComponent<SkinnedMeshRenderer>().material = new Material(Shader.Find("Diffuse"));
            Child(avatar, "AvatarHand_R").gameObject.AddComponent<SkinnedMeshRenderer>();
            avatar.AddComponent<PlayerHandsAvatar>();
        }

        GameObject places = Child(go, "CardPlaces").gameObject;
        for (int p = 1; p <= 4; p++)
            for (int h = 1; h <= (p == 4 ? 1 : 3); h++)
                for (int c = 1; c <= 12; c++)
                {
                    string name = string.Format("Card{0}{1}_{2:00}", p, h, c);
                    Child(places, name).position = new Vector3(p - 2.5f + c * 0.05f, 0f, h * 0.1f);
                    if (p == 4)
                        Child(places, name + "Closed");
                }
    }

    /// <summary>
    /// The dealer: its animated model (Animator, IK setup, interaction system, animation events)
    /// beside the IK modifiers the setup looks up.
    /// </summary>
    private static void CreateDealer()
    {
        GameObject go = new GameObject("Dealer");
        GameObject modifiers = Child(go, "Modifiers").gameObject;
        GameObject floating = Child(modifiers, "FloatingModifier").gameObject;
        floating.AddComponent<RootMotion.FinalIK.InteractionObject>();
        floating.AddComponent<IKModifier>();

        GameObject model = Child(go, "Model").gameObject;
        model.AddComponent<Animator>().runtimeAnimatorController = Placeholders.DealerController();
        model.AddComponent<RootMotion.FinalIK.InteractionSystem>();
        model.AddComponent<RootMotion.FinalIK.FullBodyBipedIK>();
        model.AddComponent<IKAnimatorSetup>();
        model.AddComponent<DealerAnimationEvents>();
        Placeholders.CardResetNodes(model);

        Dealer dealer = go.AddComponent<Dealer>();
        SetField(dealer, "m_Mesh1", Child(go, "CardMesh1").gameObject.AddComponent<SkinnedMeshRenderer>());
        SetField(dealer, "m_Mesh2", Child(go, "CardMesh2").gameObject.AddComponent<SkinnedMeshRenderer>());
        // A bone for each chip of a stack the dealer takes (ChipStackLimit, 12).
        SetField(dealer, "m_TakeChipBones", Enumerable.Range(0, 12).Select(_Chip => Child(go, "ChipBone" + _Chip)).ToList());
        SetField(dealer, "m_ChipsNode", Child(go, "Chips"));
        SetField(dealer, "m_StoreCardsTopNode", Child(go, "StoreCardsTop"));
        Placeholders.DealerChips(dealer);
    }

    private static Transform Child(GameObject _Parent, string _Name)
    {
        Transform child = new GameObject(_Name).transform;
        child.SetParent(_Parent.transform, false);
        return child;
    }

    /// <summary>
    /// Sets a serialized field, as the scene file would.
    /// </summary>
    private static void SetField(object _Target, string _Name, object _Value)
    {
        for (Type type = _Target.GetType(); type != null; type = type.BaseType)
        {
            FieldInfo field = type.GetField(_Name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            if (field != null)
            {
                field.SetValue(_Target, _Value);
                return;
            }
        }
        throw new MissingFieldException(_Target.GetType().Name, _Name);
    }
}
