/*
 * Reports a completed daily quest and renders it with a claim button and a row of reward amounts.
 * Each CreateView reloads the full quest from DailyQuestManager and re-derives Claimed; a quest
 * that can no longer be found counts as claimed. Whenever the flag changes, the event records the
 * time and marks its type dirty. The reward row places a label, then chip, gold and ticket cells
 * side by side, each starting at the previous cell's right edge. ClaimReward checks the latest
 * quest state before asking the manager to claim, and every path ends in SetClaimed.
 */
using System;


public class QuestUpdatedEventArgs : ServerEventArgs
{
	public QuestUpdatedEventArgs() {}
	/// <summary>
	/// Claimed is copied from the quest here and then kept on the event itself, which lets it
	/// differ from Quest.Claimed until the next refresh.
	/// </summary>
	public QuestUpdatedEventArgs(bool _Offline, QuestInfo _Quest) : base(_Offline)
	{
		Quest = _Quest; 
		Claimed = Quest.Claimed;
	}

    /* PROPERTIES *************************************************************/
	private float QuestIconSize { get { return 110f; } }
	private float RewardIconWidth { get { return 28; } }
	private float RewardIconHeight { get { return 28; } }
	/// <summary>
	/// These rects are recomputed on every access from the current styles and amounts. For example,
	/// with chips 500, gold 0 and tickets 2, the gold rect has width 0 and the ticket rect starts
	/// exactly where the chip rect ends.
	/// </summary>
	private UnityEngine.Rect RewardLabelRect { get { return (new UnityEngine.Rect(0, 0, GetLabelWidth(RewardLabelStyle, RewardText), RewardIconHeight)); } }
	private UnityEngine.Rect RewardChipRect { get { return (new UnityEngine.Rect(RewardLabelRect.xMax, 0, GetRewardWidth(RewardChipStyle, Quest.RewardChips), RewardIconHeight)); } }
	private UnityEngine.Rect RewardGoldRect { get { return (new UnityEngine.Rect(RewardChipRect.xMax, 0, GetRewardWidth(RewardGoldStyle, Quest.RewardGold), RewardIconHeight)); } }
	private UnityEngine.Rect RewardTicketRect { get { return (new UnityEngine.Rect(RewardGoldRect.xMax,0, GetRewardWidth(RewardTicketStyle, Quest.RewardTickets), RewardIconHeight)); } }
	private UnityEngine.Rect RewardIconRect { get { return new UnityEngine.Rect(0, 0, RewardIconWidth, RewardIconHeight); } }
	/// <summary>
	/// Inside each reward cell, the icon takes the first 28 units and the amount text a fixed 60
	/// units after it.
	/// </summary>
	private UnityEngine.Rect RewardAmountRect { get { return new UnityEngine.Rect(RewardIconWidth, 0, 60, RewardIconHeight); } }
	private string TitleText { get { return Language.Get("NOTIFICATION_MESSAGE_QUEST_COMPLETED"); } }
	/// <summary>
	/// The description array holds the quest description plus a second entry containing a single
	/// space.
	/// </summary>
	private string[] DescriptionText { get { return new string[] { Quest.Description, " " }; } }
	private string RewardText { get { return Language.Get("DAILY_QUESTS_DIALOG_REWARD"); } }
	/// <summary>
	/// Once claimed, the label switches to the collected text, and both button styles below switch
	/// to the same disabled style.
	/// </summary>
	private string ButtonText { get { return Language.Get(Claimed? "NOTIFICATION_BOX_COLLECTED":"DAILY_QUESTS_DIALOG_BUTTON_CLAIM_REWARD"); } }
	private UIStyle IconStyle { get { return AtlasManager.instance.PrefetchQuestIcon(Quest.Icon); } }
	private UIStyle TitleStyle { get { return UIRender.GetStyle("dialog_game_notification_center_title"); } }
	private UIStyle DescriptionStyle { get { return UIRender.GetStyle("dialog_game_notification_center_text"); } }
	private UIStyle RewardLabelStyle { get { return UIRender.GetStyle("dialog_quests_reward_text"); } }
	private UIStyle RewardChipStyle { get { return UIRender.GetStyle("dialog_quests_reward_chips"); } }
	private UIStyle RewardGoldStyle { get { return UIRender.GetStyle("dialog_quests_reward_gold"); } }
	private UIStyle RewardTicketStyle { get { return UIRender.GetStyle("dialog_quests_reward_tickets"); } }
	private UIStyle ButtonListStyle { get { return UIRender.GetStyle(Claimed? "events_box_decline_disable_button" : "events_box_accept_button"); } }
	private UIStyle ButtonModalStyle { get { return UIRender.GetStyle(Claimed? "events_box_decline_disable_button" : "dialog_game_notification_accept_button"); } }

	public QuestInfo Quest { get; set; }
	public bool Claimed { get; set; }

	[System.Xml.Serialization.XmlIgnore]
	public override ServerEventType Type { get { return ServerEventType.Other; } }
	/// <summary>
	/// This overrides the base rule: the event counts as unread exactly while the reward is
	/// unclaimed, whatever its ID or pending deletion.
	/// </summary>
	public override bool IsUnread { get { return !Claimed; } }
	/* METHODS ****************************************************************/
    public override UINode CreateView(UINode _Group, UnityEngine.Rect _Rect, UIContentStyle _Style)
    {
		// The previous flag is kept so a change caused by the refresh can be detected.
		var fullQuest = DailyQuestManager.GetFullQuestInfo(Quest.ID);
		bool claimed = Claimed;
		if (fullQuest != null)
		{
			Quest = fullQuest;
			Claimed = Quest.Claimed;
		}
		else
		{
			// A quest the manager no longer returns is treated as claimed.
			Claimed = true;
		}
		if (Claimed != claimed)
		{
			// The change time and dirty mark are set only when the flag actually flipped, not on
			// every view build.
			DateOfLastChange = DateTime.Now;
			EventManager.instance.SetDirty(Type);
		}
		if (_Style == UIContentStyle.MODAL)
		{
			// A claimed quest produces no modal, and null is returned instead of a view.
			if (Quest.Claimed)
			{
				return null;
			}

			// The close action captures the notification variable and is passed to
			// CreateNotification as the view's action; it acts only after Show has returned and
			// assigned the variable.
			UINotification notification = null;
			System.Action close = () =>
			{
				if (notification.IsNotNULL()) {notification.Remove();}
			};
			System.Action<UINode, UnityEngine.Rect> createElement = (UINode _Parent, UnityEngine.Rect _ParentRect) => {CreateNotification(_Parent, _ParentRect, _Style, close);};
			notification = UINotification.Show(createElement) as UINotification;
			return notification;
		}
		// The list view uses the given rect unchanged and has no close action.
		return CreateNotification(_Group, _Rect, _Style);
    }

	private UINode CreateNotification(UINode _Group, UnityEngine.Rect _Rect, UIContentStyle _Style, System.Action _Action = null)
	{
		var root = UINotificationView.Create(_Group, "container", _Rect, _Style,
            IconStyle, TitleText, DescriptionText, TitleStyle, DescriptionStyle, null, 
            GetButtons(_Style),
			false, _Action, Quest.HaloColor, null, QuestIconSize);
		// The reward row is added as a child of the notification view after that view exists,
		// sized by GetRewardRect.
		var rewardGroup = UINode.Create(root, "rewards", GetRewardRect(_Rect));
		CreateRewardLabel(rewardGroup);	
		CreateRewardContainer(rewardGroup, RewardChipRect, RewardChipStyle, Quest.RewardChips);
		CreateRewardContainer(rewardGroup, RewardGoldRect, RewardGoldStyle, Quest.RewardGold);
		CreateRewardContainer(rewardGroup, RewardTicketRect, RewardTicketStyle, Quest.RewardTickets);
		return root;
	}

	private UnityEngine.Rect GetRewardRect(UnityEngine.Rect _QuestRect)
	{
		var totalWidth = RewardLabelRect.width + RewardChipRect.width + RewardGoldRect.width + RewardTicketRect.width;
		// The row is centred with a 15-unit shift and placed 10 units above the bottom. For
		// example, a 600 by 200 rect with a 250-wide row gives x = 15 + 175 = 190 and y = 200 - 28
		// - 10 = 162.
		var x = 15f + ((_QuestRect.width - totalWidth) / 2f);
		var y = _QuestRect.height - RewardIconHeight - 10;
		var width = totalWidth;
		var height = RewardIconHeight;
		return (new UnityEngine.Rect(x, y, width, height));
	}

	private void CreateRewardLabel(UINode _Group)
	{
		UIText.Create(_Group, "label", RewardLabelRect, RewardText, RewardLabelStyle);
	}

	private void CreateRewardContainer(UINode _Group, UnityEngine.Rect _Rect, UIStyle _Style, int _Amount)
	{
		// Non-positive amounts create no cell, which matches the zero width GetRewardWidth gives
		// them.
		if (_Amount > 0)
		{
			var amountText = _Amount.ToString();
			var container = UINode.Create(_Group, "reward", _Rect);
			UIImage.Create(container, "icon", RewardIconRect, _Style);
			UIText.Create(container, "amount", RewardAmountRect, amountText, _Style);
		}
	}

	private float GetRewardWidth(UIStyle _Style, int _Value)
	{
		return (_Value > 0 ? (RewardIconWidth + GetLabelWidth(_Style, _Value.ToString())) : 0);
	}

	private float GetLabelWidth(UIStyle _Style, string _Value)
	{
		// The text width measured by the style is widened by its left and right padding.
		return (_Style.CalcWidth(_Value) + _Style.Padding.left + _Style.Padding.right);
	}

	private UINotificationView.UIButtonConfig[] GetButtons(UIContentStyle _Style)
	{
		var style = _Style == UIContentStyle.MODAL ? ButtonModalStyle : ButtonListStyle;
		var type = Claimed? UIContentButton.ButtonType.Negative : UIContentButton.ButtonType.Positive;
		// Once claimed, the button gets a negative type and no delegate. Enabled is a lambda that
		// reads Claimed when called, so it reflects later changes to the flag.
		var action = Claimed? null : (System.Action)ClaimReward;
		return 
		(new UINotificationView.UIButtonConfig[]
        {
			new UINotificationView.UIButtonConfig()
			{
				ButtonContent = new UIContentButton() 
				{
					Text = ButtonText,
					Type = type,
					Delegate = action
				},
				Enabled = () => {return !Claimed;},
				Style = style
			}
        });
	}

	private void ClaimReward()
	{
		// This guard stops a second claim from the same event.
		if (Claimed) 
		{ 
			return; 
		}

		// The latest quest state is fetched first; if the quest is gone or already claimed, only
		// the local flag is set and no claim is sent.
		var fullQuest = DailyQuestManager.GetFullQuestInfo(Quest.ID);
		if (fullQuest == null)
		{
			SetClaimed();
			return;
		}
		Quest = fullQuest;
		if (Quest.Claimed)
		{
			SetClaimed();
			return;
		}

		// The manager's claim call comes before the local flag is set, and its outcome is not
		// checked here.
		DailyQuestManager.ClaimReward(Quest.ID);
		SetClaimed();
	}
	/// <summary>
	/// Every claim path ends here, recording the change time and marking this event type dirty in
	/// EventManager.
	/// </summary>
	private void SetClaimed()
	{
		Claimed = true;
		DateOfLastChange = DateTime.Now;
		EventManager.instance.SetDirty(Type);
	}
}
