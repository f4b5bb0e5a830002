/*
 * Builds an in-game player profile panel with a title strip, a left column (status, summary,
 * optional gift widget, action grid), a scrollable right column (achievements, properties,
 * moderator tools) and a help strip at the bottom. Create lays out the two columns and hands each
 * one to CreateInfo or CreateProperty, which fill them inside inner-frame callbacks. GetActions
 * picks the applicable actions from account flags, the table and remote config, and CreateInfo
 * turns each into a button or a toggle. Passing a null table gives the out-of-game form: no gift
 * widget, mute toggle or chip purchase, and a tables list above the grid instead.
 */
using System.Collections.Generic;
using UnityEngine;

public class UIPlayerProfile : UINode
{
    /// <summary>
    /// Creates the node under _Group with the given ID, then runs the instance Create to build its
    /// children.
    /// </summary>
    public static UIPlayerProfile Create(UINode _Group, string _ID, Rect _Rect, Table _Table, PlayerInfo _Player, System.Action _CloseDialogAction)
    {
        UIPlayerProfile _node = UITools.CreateObject<UIPlayerProfile>(_Group, _ID);
        _node.Create(_Rect, _Table, _Player, _CloseDialogAction);
        return _node;
    }

    /// <summary>
    /// Splits the area into a 60-high title, two columns that stop 53 above the bottom, and a help
    /// strip. The left column is 318 wide at x+10. The right one starts at x+338 (10 + 318 + a 10
    /// gap) and leaves 10 on the right. The help strip starts 41 above the bottom edge (47 reserved
    /// minus a 6 inset) and is 40 high.
    /// </summary>
    public void Create(Rect _Rect, Table _Table, PlayerInfo _Player, System.Action _CloseDialogAction)
    {
        base.Create(_Rect);

        UIText.Create(this, "title", new Rect(RectInLCS.x, RectInLCS.y, RectInLCS.width, 60f),
            Language.Get("PROFILE_GAME_PROFILE_USER_INFO_AREA"), UIRender.GetStyle("profile_game_area_title"));

        CreateInfo(new Rect(RectInLCS.x + 10f, RectInLCS.y, 318f, RectInLCS.height - 53f), _Table, _Player, _CloseDialogAction);
        CreateProperty(new Rect(RectInLCS.x + 338f, RectInLCS.y, RectInLCS.width - 338f - 10f, RectInLCS.height - 53f), _Player, _Table, _CloseDialogAction);

        UIUtils.CreateHelp(this, new Rect(RectInLCS.x + 10f, RectInLCS.yMax - 47f + 6f, RectInLCS.width - 20f, 40f), Language.Get("PROFILE_GAME_PROFILE_HELP"));
    }

    private void CreateInfo(Rect _Rect, Table _Table, PlayerInfo _Player, System.Action _CloseDialogAction)
    {
        // The inner frame is moved 60 down so it sits below the title strip, and the column's
        // content is built in the callback inside the frame's view rect.
        UIUtils.CreateInnerFrame(this, new Rect(_Rect.x, _Rect.y + 60, _Rect.width, _Rect.height - 60), delegate(Rect _viewRect)
        {
            UILinkedList _list = UILinkedList.Create(this, "info", new Rect(_viewRect.x + 10, _viewRect.y + 18, _viewRect.width - 20, 0), UILinkedList.Direction.Vertical);
            UIPlayerStatus.Create(_list, "status", new Rect(0, 0, _list.RectInLCS.width, 45), _Player, 60, true);

            Dictionary<PlayerInfo.PropertyFlag, UIStyle> flags = new Dictionary<PlayerInfo.PropertyFlag, UIStyle>();
            flags.Add(PlayerInfo.PropertyFlag.Nick, UIRender.GetStyle("profile_game_player_nick"));
            flags.Add(PlayerInfo.PropertyFlag.Level, UIRender.GetStyle("profile_game_player_level"));
            flags.Add(PlayerInfo.PropertyFlag.Amount, UIRender.GetStyle("profile_game_player_amount"));

            // The last argument reserves 30 in the summary only when a table exists, which is also
            // the only case in which the gift widget below is added inside this node.
            UINode _lite = UIPlayerProfileLite.Create(_list, "info", new Rect(0f, 0f, _list.RectInLCS.width, 120f), _Player, flags, false, false, ExtensionUINode.IsNotNULL(_Table) ? 30f : 0f);
            if (ExtensionUINode.IsNotNULL(_Table))
            {
                // The gift widget is a child of the summary node at (74,14). Its first delegate
                // reads the player's current gift, and the second handles a click.
                UIPlayerGift.Create(_lite, "gift", new Rect(74f, 14f + 0f, 92f, 92f), delegate { return _Player.Gift; },
                    delegate {
                        // The table is checked again at click time. Spectators, or clicks with no
                        // table, get a notice dialog and a logged message instead of the shop.
                        if (ExtensionUINode.IsNotNULL(_Table) && !_Table.Session.Spectate)
                        {
                            // Recipients are the viewed player first, then each other present
                            // player at the table. Null seats, players who left and the viewed
                            // player's own entry are skipped, so no one appears twice. E.g. seats
                            // A, B (left), C, viewed from C, give [C, A].
                            List<PlayerInfo> _to = new List<PlayerInfo>();
                            _to.Add(_Player);
                            foreach (PlayerBase _p in _Table.Players)
                                if (_p != null && !_p.Leave && _Player != _p.Info)
                                    _to.Add(_p.Info);
                            UIDialogShop.Instantiate( _Table, _to.ToArray(), ShopClassType.Gift, null, null, false);
                        }
                        else
                        {
                            UIDialogText.Instantiate(UIDialogModal.DEFAULT_ID, Language.Get("CANT_SEND_GIFT_FROM_OBSERVE_TITLE"),
                                Language.Get("CANT_SEND_GIFT_FROM_OBSERVE_MESSAGE"), true, UIDialog.BehaviourType.HideIfHidden, false);
                            StatisticManager.LogErrorMessage("CANT_SEND_GIFT_FROM_OBSERVE_MESSAGE");
                        }
                    }, false, true);
            }

            
            // The action grid is 3 columns by 2 rows of 80x80 cells, centred horizontally and
            // ending 10 above the view bottom. E.g. a 298-wide view gives (298 - 240) * 0.5 = 29
            // past its left edge, and y = yMax - 170.
            UISize _size = new UISize(80, 80);
            Vector2 _offset = new Vector2(_viewRect.x + (_viewRect.width - _size.width * 3) * 0.5f, _viewRect.yMax - _size.height * 2f - 10f);
            // table
            if (ExtensionUINode.IsNULL(_Table))
                UIPlayerTables.Create(this, "tables", new Rect(_viewRect.x + 10, _offset.y - 70f, _viewRect.width - 20, 64f), _Player,
                    UIRender.GetStyle("profile_game_table_long"), _CloseDialogAction);

            // Actions fill the grid row by row (index = x + y*3). GetActions yields at most six
            // entries, so the six cells can hold all of them.
            List<Action> _actions = GetActions(_Table, _Player);
            for (int _y = 0; _y < 2; ++_y)
                for (int _x = 0; _x < 3; ++_x)
                {
                    int _index = _x + _y * 3;
                    if (_index < _actions.Count)
                    {
                        Rect _rect = new Rect(_offset.x + _x * _size.width, _offset.y + _y * _size.height, _size.width, _size.height);
                        // _curAction is declared inside the loop, so each click closure captures
                        // its own action rather than the last one.
                        Action _curAction = _actions[_index];
                        switch (_curAction.Type)
                        {
                            case ControlType.Buton:
                                // A button runs its delegate first, then closes the dialog if the
                                // action asks for it and a close callback was supplied.
                                UIButton.Create(this, string.Format("button_action_{0}_{1}", _y, _x), _rect, string.Empty, _curAction.Style,
                                    delegate
                                    {
                                        _curAction.Delegate();
                                        if (_curAction.CloseAfterClick && _CloseDialogAction != null)
                                            _CloseDialogAction();
                                    }, UIButtonHoverModificator.DarkeningEffect);
                                break;

                            case ControlType.Toggle:
                                // A toggle starts at ToggleDefaultValue and passes each new value
                                // to ToggleDelegate, with the same close rule as buttons.
                                UIToggle.Create(this, string.Format("button_image_{0}_{1}", _y, _x), _rect, _curAction.ToggleDefaultValue, string.Empty, _curAction.Style,
                                    delegate(bool _Value)
                                    {
                                        _curAction.ToggleDelegate(_Value);
                                        if (_curAction.CloseAfterClick && _CloseDialogAction != null)
                                            _CloseDialogAction();
                                    }, UIButtonHoverModificator.DarkeningEffect);
                                break;
                        }

                    }
                }

        }, false);
    }

    /// <summary>
    /// The right column is a clipped draggable area whose movable child is a vertical list,
    /// scrolled by a vertical scroll view over the same rect. Its content is a 10-unit spacer,
    /// achievements, properties, moderator tools for moderator accounts, and another 10-unit
    /// spacer.
    /// </summary>
    private void CreateProperty(Rect _Rect, PlayerInfo _Player, Table _Table, System.Action _CloseDialogAction)
    {
        UIUtils.CreateInnerFrame(this, new Rect(_Rect.x, _Rect.y + 60, _Rect.width, _Rect.height - 60), delegate(Rect _viewRect)
        {
            UIDraggable _content = UIDraggable.Create(this, "info", new Rect(_viewRect.x + 10, _viewRect.y, _viewRect.width - 20, _viewRect.height), new Vector2(0, 1f), false);
            _content.EnableAttribute(UIAttributeClipping.ID, true);
            _content.Movable = UILinkedList.Create(_content, "movable", new Rect(0, 0, _viewRect.width - 20, 0), UILinkedList.Direction.Vertical);
            UIScrollView.Create(this, "scroll_view", _content.Rect, _content, UIScrollView.Oreintation.Vertical);

            UINode.Create(_content.Movable, "empty", new Rect(0, 0, 0, 10), false);

            // achivements
            Rect _itemRect = new Rect(0, 0, _content.Movable.RectInLCS.width, 0);
            UIPlayerAchievement.Create(_content.Movable, "achives", _itemRect, _Player, 62f);

            // props
            UIPlayerProperty.Create(_content.Movable, "props", _itemRect, _Player, _Table, UIPlayerProperty.Flag.Back | UIPlayerProperty.Flag.Front, 100f, delegate(bool _OpenStore) 
            {
                // The property widget reports whether it opened the store, and only in that case
                // is the profile dialog closed.
                if (_OpenStore && _CloseDialogAction != null)
                    _CloseDialogAction();
            });

            // for moderator
            if (Account.instance.Info.IsModerator)
                UIPlayerModerator.Create(_content.Movable, "moderator", _itemRect, _Player);

            UINode.Create(_content.Movable, "empty", new Rect(0, 0, 0, 10), false);

        }, false);
    }

    private enum ControlType { Buton, Toggle };
    /// <summary>
    /// Describes one grid control. Type defaults to Buton, the enum's first value, so entries that
    /// don't set it become buttons that use Delegate. Toggles use ToggleDelegate and
    /// ToggleDefaultValue instead.
    /// </summary>
    private class Action
    {
        public UIStyle Style;
        public System.Action Delegate;
        public System.Action<bool> ToggleDelegate;
        public ControlType Type;
        public bool CloseAfterClick;
        public bool ToggleDefaultValue;
    }

    /// <summary>
    /// Builds the actions in display order: property shop when gifts are enabled, a mute toggle for
    /// a non-account player seated at the table, add or remove friend, then chips. Chip purchase
    /// goes to the own account at a non-tournament table, otherwise chip sending to others if
    /// allowed. Then message for friends and complaint when support is on. No player can get more
    /// than six.
    /// </summary>
    private List<Action> GetActions(Table _Table, PlayerInfo _Player)
    {
        List<Action> _control = new List<Action>();
        if (Account.instance.EnableGifts)
        {
            _control.Add(new Action() { 
                Style = UIRender.GetStyle("profile_game_property_fit"), 
                Delegate = delegate { UIDialogShop.Instantiate( _Table, new PlayerInfo[] { _Player }, ShopClassType.Property, null, null, false); }, 
                CloseAfterClick = true 
            });
        }

        PlayerBase _player = null;
        if (ExtensionUINode.IsNotNULL(_Table))
        {
            // Finds the player's seat by matching IDs, and the first match wins.
            foreach (PlayerBase _p in _Table.Players)
                if (_p.Info.ID == _Player.ID)
                {
                    _player = _p;
                    break;
                }
            // The mute toggle starts from the seat's current Muted flag and writes each new value
            // back to it. It is not offered for the own account and does not close the dialog.
            if (_player != null && _player.Info != null && !_player.Info.IsAccount)
            {
                _control.Add(new Action()
                {
                    Style = UIRender.GetStyle("profile_chat_block_fit"),
                    ToggleDelegate = delegate(bool _Value) { _player.Muted = _Value; },
                    Type = ControlType.Toggle,
                    CloseAfterClick = false,
                    ToggleDefaultValue = _player.Muted
                });
            }
        }


        if (!_Player.IsAccount)
        {
            if (_Player.IsFriend)
            {
                _control.Add(new Action() { 
                    Style = UIRender.GetStyle("profile_game_remove_friend_fit"), 
                    Delegate = delegate { UIDialogBuddyRemove.Instantiate(_Player); },
                    CloseAfterClick = true 
                });
            }
            else
            {
                _control.Add(new Action() { 
                    Style = UIRender.GetStyle("profile_game_add_friend_fit"), 
                    Delegate = delegate { UIDialogBuddyAdd.Instantiate(_Player); }, 
                    CloseAfterClick = true 
                });
            }
        }

        // The own account at a non-tournament table gets chip purchase, while other players get
        // chip sending unless its mode is None. The own account out of game or in a tournament
        // gets neither.
        if (_Player.IsAccount && ExtensionUINode.IsNotNULL(_Table) && !_Table.Session.Tournament)
        {
            _control.Add(new Action() { 
                Style = UIRender.GetStyle("profile_game_add_chips_fit"), 
                Delegate = delegate { 
                    // The table is checked again at click time before the in-game chip purchase
                    // dialog opens.
                    if (ExtensionUINode.IsNotNULL(_Table))
                        _Table.ShowDialogChipsBuyInGame(); 
                }, 
                CloseAfterClick = true 
            });
        }
        else if (!_Player.IsAccount && RemoteConfig.SendChipsMode != SendChipsModeType.None)
        {
            _control.Add(new Action() { 
                Style = UIRender.GetStyle("profile_game_send_chips_fit"), 
                Delegate = delegate { UIDialogChipsSend.Instantiate(_Player); },
                CloseAfterClick = true 
            });
        }

        if (!_Player.IsAccount && _Player.IsFriend)
        {
            _control.Add(new Action() { 
                Style = UIRender.GetStyle("profile_game_message_fit"), 
                Delegate = delegate { MenuSignals.Instantiate(UISignals.PageType.Messages, _Player, true, false); },
                CloseAfterClick = true 
            });
        }

        if (AppConfig.SUPPORT_SUPPORT && !_Player.IsAccount)
        {
            _control.Add(new Action() { 
                Style = UIRender.GetStyle("profile_game_complain_fit"), 
                Delegate = delegate { UIDialogComplain.Instantiate(_Player); },
                CloseAfterClick = true
            });
        }
        return _control;
    }
}
