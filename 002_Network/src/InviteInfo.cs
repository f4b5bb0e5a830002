/// <summary>
/// информация на экране с приглашениями 
/// </summary>
public class InviteInfo
{
    /// <summary>
    /// соответсвует экрану. Если экрана для такого не определено, то и приглашений такого типа нет
    /// </summary>
    public string Name;

    /// <summary>
    /// описание. То, что рендерится на экране
    /// </summary>
	public string Descr;

    /// <summary>
    /// описание на случай, если не придут языковые файлы от сервера
    /// </summary>
	public string DefText;

    /// <summary>
    /// всего приглашений
    /// </summary>
	public int Max;

    /// <summary>
    /// выполнено приглашений
    /// </summary>
	public int Progress;

    /// <summary>
    /// описание награды
    /// </summary>
	public string Redeem;

    /// <summary>
    /// описание
    /// </summary>
    public string Text
    {
        get
        {
            // DefText serves both as the language key and as the fallback text when no translation
            // exists.
            return Language.Get(DefText, false, DefText);
        }
    }

    /// <summary>
    /// стиль для кнопки в списке приглашений
    /// </summary>
    public UIStyle ButtonStyle
    {
        get
        {
            // Unknown names get no style (null), so callers must handle that.
            switch (Name)
            {
                case "chips": return UIRender.GetStyle("friends_invite_button_chips");
                case "gold": return UIRender.GetStyle("friends_invite_button_coins");
                case "vip": return UIRender.GetStyle("friends_invite_button_vip");
                case "voice": return UIRender.GetStyle("friends_invite_button_voice");
                default: return null;
            }
        }
    }

    /// <summary>
    /// стиль для картинки в списке приглашений
    /// </summary>
    public UIStyle IconStyle
    {
        get
        {
            switch (Name)
            {
                case "chips": return UIRender.GetStyle(AppConfig.IS_ODNOKLASSNIKI ? "friends_invite_icon_chips_ok" : "friends_invite_icon_chips");
                case "gold": return UIRender.GetStyle("friends_invite_icon_coins");
                case "vip": return UIRender.GetStyle("friends_invite_icon_vip");
                case "voice": return UIRender.GetStyle("friends_invite_icon_voice");
                default: return null;
            }

        }
    }

    /// <summary>
    /// проверка на то, поддерживается ли это приглашение
    /// </summary>
    public static bool IsSupport(string _Name)
    {
        switch (_Name)
        {
            case "vip": return AppConfig.SUPPORT_VIP;
            // Voice invites are never supported, even though they have styles. VIP depends on the
            // build setting, and any other name counts as supported.
            case "voice": return false;
            default: return true;
        }
    }
}
