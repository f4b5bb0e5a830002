/*
 * Represents a server event reporting chips credited to the player. It carries the amount, a
 * comment and a transaction reason, and renders either as a modal dialog or as an entry in the
 * events list. CreateView first asks the base class to delete the event on the server, then
 * branches on the style. Every text, icon and colour helper switches on Reason, so purchases,
 * purchase bonuses and casino bonuses each get their own wording, and any other reason yields
 * empty strings or null icons. Both views offer a button that opens the chips store through
 * MoreChips.
 */
using System;

public class BoughtChipsEventArgs : ServerEventArgs
{
    /* INIT *******************************************************************/
    public BoughtChipsEventArgs() { }
    /// <summary>
    /// The offline flag, date and server event ID go to the base class, which later uses that ID to
    /// delete the event on the server.
    /// </summary>
    public BoughtChipsEventArgs(bool _Offline, System.DateTime _Date, ulong _EventID, long _Amount, string _Comment, TranscationReason _Reason) : base(_Offline, _Date, _EventID)
    {
        Amount = _Amount;
        Comment = _Comment;
        Reason = _Reason;
    }

    /* PROPERTIES *************************************************************/
    public long Amount { get; set; }
    public string Comment { get; set; }
    public TranscationReason Reason { get; set; }

    /// <summary>
    /// Type is fixed per class, so it is kept out of XML serialization; the parameterless
    /// constructor and public setters on the other properties are what XmlSerializer needs to
    /// rebuild the event.
    /// </summary>
    [System.Xml.Serialization.XmlIgnore]
    public override ServerEventType Type { get { return ServerEventType.Chips; } }

    /* METHODS ****************************************************************/
    public override UINode CreateView(UINode _Group, UnityEngine.Rect _Rect, UIContentStyle _Style)
    {
        // Deletion is requested as soon as any view is built. The base method returns early when
        // the ID is invalid or a delete is already pending, so repeated views send at most one
        // request at a time.
        DeleteEvent(null);
		if (_Style == UIContentStyle.MODAL)
		{ 
			// The same upper-case text is used both inside the formatted body and as the dialog's
			// button label.
			string moreChipsText = Language.Get("MORE_CHIPS").ToUpperInvariant();
			// The boolean argument is true only for the two bonus reasons, the button runs
			// MoreChips, and the final delegate plays the "GotChips" sound effect.
			return UIDialogNotification.Instantiate(GetDialogTitle(), GetDialogSubtitle(), GetValue(), 
			   Reason == TranscationReason.PURCHASE_BONUS || Reason == TranscationReason.CASINO_BONUS,
			   Utility.StringFormat(Language.Get("NOTIFICATION_CHIPS_TEXT"), moreChipsText),
			   GetBannerColor(), GetDialogIcon(), moreChipsText, MoreChips, false,
			   UIDialog.BehaviourType.HideIfHidden, delegate()
			   {
				   SoundManager.instance.PlaySfx2D("GotChips");
			   });
		}
        // The list entry keeps the requested position and width but fixes the height at 135, and
        // the event Date is passed along.
        return UINotificationView.Create(
            _Group, "content", new UnityEngine.Rect(_Rect.x, _Rect.y, _Rect.width, 135f), _Style, 
            GetIcon(), 
            GetValue(), GetText(),
            UIRender.GetStyle("events_box_title"),
            UIRender.GetStyle("events_box_text"),
            null, GetButtons(),
			false, null,
			null, Date);
    }

	private UIDialogNotificationContent.BannerColor GetBannerColor()
	{
		// CASINO_BONUS and unhandled reasons get a red banner, and both purchase reasons get a
		// green one.
		switch (Reason)
		{
		case TranscationReason.CASINO_BONUS:
			return UIDialogNotificationContent.BannerColor.Red;
		case TranscationReason.PURCHASE:
		case TranscationReason.PURCHASE_BONUS:
			return UIDialogNotificationContent.BannerColor.Green;
		default:
			return UIDialogNotificationContent.BannerColor.Red;
		}
	}

	private string GetDialogTitle()
	{
		// Both bonus reasons share one title, and reasons outside the three handled ones get an
		// empty title.
		switch (Reason)
		{
		case TranscationReason.PURCHASE_BONUS:
		case TranscationReason.CASINO_BONUS:
			return Language.Get("NOTIFICATION_BONUS").ToUpperInvariant();
		case TranscationReason.PURCHASE:
			return Language.Get("NOTIFICATION_PURCHASE").ToUpperInvariant();
		default:
			return string.Empty;
		}
	}

	private string GetDialogSubtitle()
	{
		// A casino bonus has no subtitle, while a purchase bonus and a plain purchase each have
		// their own.
		switch (Reason)
		{
		case TranscationReason.CASINO_BONUS:
			return string.Empty;
		case TranscationReason.PURCHASE_BONUS:
			return Language.Get("NOTIFICATION_BONUS_CHIPS").ToUpperInvariant();
		case TranscationReason.PURCHASE:
			return Language.Get("NOTIFICATION_PURCHASE_CHIPS").ToUpperInvariant();
		default:
			return string.Empty;
		}
	}

	/// <summary>
	/// This is the dialog variant of the icon lookup and passes false, while GetIcon asks for the
	/// same icon names with true.
	/// </summary>
	private UIStyle GetDialogIcon()
	{
		switch (Reason)
		{
		case TranscationReason.PURCHASE_BONUS:
		case TranscationReason.CASINO_BONUS:
			return AtlasManager.instance.PrefetchNotificationIcon("notification_bonus_chips", false);
		case TranscationReason.PURCHASE:
			return AtlasManager.instance.PrefetchNotificationIcon("notification_purchase_chips", false);
		default:
			return null;
		}
	}

    private string GetValue()
    {
        // Amount is formatted once as display currency and then placed into a reason-specific
        // template. For example, a purchase of 5000 chips fills NOTIFICATION_MESSAGE_CHIPS_COUNT
        // with the formatted 5000, and an unhandled reason returns an empty string.
        var amountText = Utility.ToDisplayCurrencyString(Amount, false, false);
        switch (Reason)
        {
        case TranscationReason.PURCHASE_BONUS:
        case TranscationReason.CASINO_BONUS:
            return Utility.StringFormat(Language.Get("NOTIFICATION_BONUS_CHIPS_VALUE"), amountText);
        case TranscationReason.PURCHASE:
            return Utility.StringFormat(Language.Get("NOTIFICATION_MESSAGE_CHIPS_COUNT"), amountText);
        default:
            return string.Empty;
        }
    }
	private UIStyle GetIcon()
	{
		switch (Reason)
		{
		case TranscationReason.PURCHASE_BONUS:
		case TranscationReason.CASINO_BONUS:
			return AtlasManager.instance.PrefetchNotificationIcon("notification_bonus_chips", true);
		case TranscationReason.PURCHASE:
			return AtlasManager.instance.PrefetchNotificationIcon("notification_purchase_chips", true);
		default:
			return null;
		}
	}
		
    private string[] GetText()
    {
        // Only the two purchase reasons produce a one-line text array; a casino bonus or any other
        // reason returns null instead.
        switch (Reason)
        {
        case TranscationReason.CASINO_BONUS:
            return null;
        case TranscationReason.PURCHASE_BONUS:
            return new string[] {Language.Get("NOTIFICATION_BOX_BONUS_FOR_BOUGHT_CHIPS")};
        case TranscationReason.PURCHASE:
            return new string[] {Language.Get("NOTIFICATION_PURCHASE")};
        default:
            return null;
        }
    }
    private UINotificationView.UIButtonConfig[] GetButtons()
    {
        // Builds a single positive button with the events-box accept style that runs MoreChips.
        return new UINotificationView.UIButtonConfig[]
        {
            new UINotificationView.UIButtonConfig()
            {
                ButtonContent = new UIContentButton() 
                {
                    Delegate = MoreChips, 
                    Text = Language.Get("MORE_CHIPS").ToUpperInvariant(),
                    Type = UIContentButton.ButtonType.Positive
                },
                Style = UIRender.GetStyle("events_box_accept_button")
            }
        };
    }

    /// <summary>
    /// The click is logged under "transaction_store_button" before the store opens on its chips
    /// page.
    /// </summary>
    private void MoreChips()
    {
        StatisticManager.LogUIButtonClick("transaction_store_button");
        MenuStore.Instantiate(UIStore.PageType.Chips);
    }
}
