using System;


///<summary>
/// Класс описывает созданную игру. В настоящий момент информация о игре приходит в ответном пакете 
/// на Login (загружается вместе с остальной информацией о пользователе) 
/// </summary>
public class GameInfo
{
    /// <summary>
    /// Информация о создаваемой игре
    /// </summary>
	public string Name;
	public string Title;
	public bool Enabled;
	public string AppURL;
    public string StoreID;
	/// <summary>
	/// INVALID until the login response fills it in.
	/// </summary>
	public GameID ID = GameID.INVALID;
	/// <summary>
	/// May hold several comma-separated URL schemes; ExternalApp tries them in order.
	/// </summary>
	public string LaunchURL;
	public string AuthURL;
	public UInt64 IconID;
    public UInt64 Priority;
    public bool New;
}
