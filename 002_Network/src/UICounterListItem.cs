/*
 * A list item that ignores input and shows a translated friends-count label at half opacity.
 */
using System;
using UnityEngine;

public class UICounterListItem : UIObjectsListItemSelective
{
    public UICounterListItem()
    {
    }

    public static UICounterListItem Create(UINode _Group, string _ID, Rect _Rect, Int32 _Count, String _Background)
    {
        UICounterListItem item = UITools.CreateObject<UICounterListItem>(_Group, _ID);
        item.Create(_Rect, _Count, _Background);
        return item;
    }

    private void Create(Rect _Rect, Int32 _Count, String _Background)
    {
        base.Create(_Rect, _Background);
        this.IgnoreEvents = true;
        UILabel label = UILabel.Create(this, "friends_number_label", new Rect(0f, 0f, this.RectInLCS.width, 75f), Utility.StringFormat(Language.Get("FRIENDS_COUNT_LABEL"), _Count), UIRender.GetStyle("lobby_canplay_label"), false, null);
        label.SetAlpha(0.5f);
    }
}
