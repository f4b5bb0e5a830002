// Stand-in for the build's art: blank placeholders under the names the game's code uses. The dealer's and
// the hand avatars' animator controllers (the states the code plays and waits for, clips that send the
// events it listens for, at even times), the sound stores' silent clips, the prefabs (the table's, the
// dealer's chips and those the code loads from Resources) and sounds.
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

public static class Placeholders
{
    /// <summary>Seconds a placeholder clip of the dealer or the hands lasts.</summary>
    private const float CLIP_LENGTH = 0.6f;

    public static readonly string[] BLACKJACK_SOUNDS = { "ChipsRestake", "PutOneChipInTray", "ChipsInHand", "PutCard", "GetCard", "GetClosedCard", "OpenDealerCard",
        "CollectCards", "DeckCard", "DealersAce", "DealerInsure", "Split", "MoveChipsSplit", "MoveManyChipsToDealer", "MoveChipsToDealer", "MoveManyChipsToPlayer",
        "MoveChipsToPlayer", "BetOneChip", "BetFewChips", "BetManyChips", "Win", "ChipsCome" };

    private static readonly string[] DAILY_BONUS_SOUNDS = { "claim", "prize_fly", "touch_probe" };

    /// <summary>The effects SoundManager plays from Resources/Sounds.</summary>
    private static readonly string[] SOUNDS = { "Click", "PlayerTurn", "BetMissed", "GotChips", "GotCoins", "Bonus", "MsgIn", "MsgOut" };

    /// <summary>The Resources the code loads by name: the sounds and the "DailyBonusSoundStore" prefab.</summary>
    public static void AddResources()
    {
        foreach (string sound in SOUNDS)
            Resources.AddAsset("Sounds/" + sound, Blank(sound));
        GameObject dailyBonus = NewPrefab("DailyBonusSoundStore");
        Sounds(dailyBonus.AddComponent<SoundStore>(), DAILY_BONUS_SOUNDS);
        dailyBonus.MakePrefab();
        Resources.AddAsset("DailyBonusSoundStore", dailyBonus);
    }

    /// <summary>
    /// The dealer model's nodes that carry the cards he collects: Pl{place}_{hand}_C{card} (place 4 is
    /// his own; hand 1, or 2 and 3 after a split).
    /// </summary>
    public static void CardResetNodes(GameObject _Model)
    {
        for (int place = 1; place <= 4; place++)
            for (int hand = 1; hand <= 3; hand++)
                for (int card = 1; card <= 12; card++)
                    new GameObject(string.Format("Pl{0}_{1}_C0{2:00}", place, hand, card)).transform.parent = _Model.transform;
    }

    /// <summary>The chips' shadow prefab: a blank renderer.</summary>
    public static GameObject ChipShadow()
    {
        GameObject shadow = NewPrefab("ChipShadow");
        shadow.AddComponent<MeshRenderer>().sharedMaterial = Blank();
        shadow.MakePrefab();
        return shadow;
    }

    /// <summary>Gives a sound store one blank clip under each name.</summary>
    public static void Sounds(SoundStore _Store, string[] _Names)
    {
        List<SoundStore.SfxAsset> assets = new List<SoundStore.SfxAsset>();
        foreach (string name in _Names)
        {
            SoundStore.SfxAsset asset = new SoundStore.SfxAsset { Name = name };
            Set(asset, "Clips", new[] { Blank(name) });
            assets.Add(asset);
        }
        Set(_Store, "m_SfxList", assets.ToArray());
    }

    /// <summary>
    /// The score badges' prefabs (GUICardStatus: the badge mesh with two materials, the text, its
    /// short and long places and the grow clip), right and left, on the dealer animator.
    /// </summary>
    public static void CardStatuses(BlackjackBaseDealerAnimator _Animator)
    {
        foreach (string side in new[] { "Right", "Left" })
        {
            GameObject badge = NewPrefab("CardStatus" + side);
            Child(badge, "Badge").AddComponent<SkinnedMeshRenderer>().sharedMaterials = new[] { Blank(), Blank() };
            GameObject text = Child(badge, "Text");
            text.AddComponent<TextMesh>();
            text.AddComponent<MeshRenderer>().sharedMaterial = Blank();
            badge.AddComponent<Animation>().clip = Clip();
            GUICardStatus status = badge.AddComponent<GUICardStatus>();
            Set(status, "m_Right", side == "Right");
            foreach (string material in new[] { "m_DefaultMaterial", "m_RedMaterial", "m_GreenMaterial", "m_YellowMaterial", "m_DarkMaterial" })
                Set(status, material, Blank());
            Set(status, "m_TextPlaceShort", Child(badge, "TextPlaceShort").transform);
            Set(status, "m_TextPlaceLong", Child(badge, "TextPlaceLong").transform);
            Set(status, "m_DefaultColor", Color.white);
            Set(status, "m_BjColor", Color.yellow);
            Set(status, "m_TextShader", Shader.Find("Diffuse"));
            badge.MakePrefab();
            Set(_Animator, "m_CardStatusPrefab" + side, badge.transform);
        }
    }

    /// <summary>
    /// The dealer: he waits in StartPoseIdle, StartDeal, PointIdle, InsuranceStartIdle02 and
    /// DecisionsPlayer{1-3}.Point(Split), whose StateEnterBehaviour tells the Dealer; each other
    /// trigger plays the state of its name, whose clip sends the card or chip events, then he returns
    /// to StartPoseIdle.
    /// </summary>
    public static RuntimeAnimatorController DealerController()
    {
        RuntimeAnimatorController controller = new RuntimeAnimatorController();
        foreach (string state in new[] { DealerStateNames.StartPoseIdle, "StartDeal", "PointIdle", DealerStateNames.InsuranceStartIdle02 })
        {
            controller.AddState(state, null, new StateEnterBehaviour());
        }
        controller.AddTransition(null, DealerStateNames.StartPoseIdle, false, DealerStateTriggers.WaitForDecision, true);
        controller.AddTransition(null, "StartDeal", false, "StartDeal", true);
        controller.AddTransition(null, "PointIdle", false, "PointIdle", true);
        controller.AddTransition(null, DealerStateNames.InsuranceStartIdle02, false, "Insurance", true);
        for (int place = 1; place <= 3; place++)
        {
            foreach (string point in new[] { "Point", "PointSplit" })
            {
                string state = string.Format("DecisionsPlayer{0}.{1}", place, point);
                controller.AddState(state, null, new StateEnterBehaviour());
                controller.AddTransition(null, state, false, point, true, "PlaceIndex", place - 1);
            }
        }

        Dictionary<string, string[]> actions = new Dictionary<string, string[]>
        {
            { "TakeCard", new[] { "TakeCard1" } },
            { "DealCard", new[] { "Sound", "Card1Staged" } },
            { "OpenDealerCard", new[] { "TakeCard2", "Sound", "Card2Staged" } },
            { "CheckCard", new[] { "Sound", "Card2Staged" } },
            { "ResetCards", new[] { "Sound", "TakeCard1", "Sound", "Card1Staged" } },
        };
        List<string> cards = new List<string> { "DealDealer", "Split" };
        List<string> chips = new List<string> { "TakePayChips", DealerStateTriggers.SplitChipsPlayer };
        for (int place = 1; place <= 3; place++)
        {
            cards.Add("DealPlayer" + place);
            foreach (string move in new[] { "Win", "Lose", "WinInsurance", "LoseInsurance" })
                chips.Add("MoveChipsPlayer" + place + move);
        }
        foreach (string deal in cards)
            actions[deal] = new[] { "TakeCard1", "TakeCard2", "Sound", "Card1Staged", "Card2Staged" };
        foreach (string move in chips)
            actions[move] = new[] { "Sound", "ChipsTaked1", "ChipsSound1", "ChipsStaged1" };
        foreach (KeyValuePair<string, string[]> action in actions)
        {
            controller.AddState(action.Key, Clip(action.Value));
            controller.AddTransition(null, action.Key, false, action.Key, true);
            controller.AddTransition(action.Key, DealerStateNames.StartPoseIdle, true);
        }
        return controller;
    }

    /// <summary>
    /// The dealer's chip prefabs, dropped and got: an Animation with a blank clip of CLIP_LENGTH,
    /// whose phase the chips follow, over a chain of children as deep as ChipStackLimit (12), chip i
    /// on the i-th.
    /// </summary>
    public static void DealerChips(Dealer _Dealer)
    {
        foreach (string field in new[] { "m_DropChipsPrefab", "m_GetCHipsPrefab" })
        {
            GameObject prefab = NewPrefab(field.Substring(2));
            prefab.AddComponent<Animation>().clip = Clip();
            GameObject chip = prefab;
            for (int i = 1; i <= 12; i++)
                chip = Child(chip, "Chip" + i);
            prefab.MakePrefab();
            Set(_Dealer, field, prefab.transform);
        }
    }

    /// <summary>
    /// A seat's hands (PlayerHandsAvatar): PlayerMakeBet and PlayerTakeChips take the chips, stage
    /// them and finish; a take goes on to the next take while TakeAfterTake holds.
    /// </summary>
    public static RuntimeAnimatorController HandsController()
    {
        RuntimeAnimatorController controller = new RuntimeAnimatorController();
        controller.AddState("Idle", null);
        controller.AddState("PlayerMakeBet", Clip("OnAnimationTakeChips", "OnAnimationSound", "OnAnimationStageChips", "OnAnimationFinished"));
        controller.AddState("PlayerTakeChips", Clip("OnAnimationAfterTransition", "OnAnimationTakeChips", "OnAnimationStageChips", "OnAnimationFinished"));
        controller.AddTransition("PlayerMakeBet", "Idle", true);
        controller.AddTransition("PlayerTakeChips", "PlayerTakeChips", true, "TakeAfterTake", true);
        controller.AddTransition("PlayerTakeChips", "Idle", true);
        return controller;
    }

    /// <summary>A blank clip of CLIP_LENGTH that sends _Events at even times.</summary>
    private static AnimationClip Clip(params string[] _Events)
    {
        AnimationClip clip = new AnimationClip();
        // No bones: a flat curve of nothing gives the clip its length.
        clip.SetCurve(string.Empty, typeof(Animator), "Placeholder", new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(CLIP_LENGTH, 0f)));
        for (int i = 0; i < _Events.Length; i++)
            clip.AddEvent(new AnimationEvent { functionName = _Events[i], time = CLIP_LENGTH * i / _Events.Length });
        return clip;
    }

    /// <summary>A prefab being built: inactive, so that its scripts wake only in its copies.</summary>
    private static GameObject NewPrefab(string _Name)
    {
        GameObject prefab = new GameObject(_Name);
        prefab.SetActive(false);
        return prefab;
    }

    private static GameObject Child(GameObject _Parent, string _Name)
    {
        GameObject child = new GameObject(_Name);
        child.transform.parent = _Parent.transform;
        return child;
    }

    private static Material Blank()
    {
        return new Material(Shader.Find("Diffuse"));
    }

    /// <summary>Sets a serialized field, as the asset would.</summary>
    private static void Set(object _Target, string _Name, object _Value)
    {
        for (System.Type type = _Target.GetType(); type != null; type = type.BaseType)
        {
            FieldInfo field = type.GetField(_Name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            if (field != null)
            {
                field.SetValue(_Target, _Value);
                return;
            }
        }
        throw new System.MissingFieldException(_Target.GetType().Name, _Name);
    }

    private static AudioClip Blank(string _Name)
    {
        return AudioClip.Create(_Name, 4410, 1, 44100, false);
    }
}
