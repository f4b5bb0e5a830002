/// <summary>
/// Visual states a UI style can take, from Normal through Select.
/// </summary>
public enum UIStyleStateType
{
	Normal,
	Hover,
	Active,
	Focused,
	Select
}
