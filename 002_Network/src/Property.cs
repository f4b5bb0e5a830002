/*
 * Item record with an ID, a type and a sender ID. IsProperty asks the shop about the type, and
 * IsDailyBonus compares the sender ID.
 */
using UnityEngine;

public class Property
{
	public string ID;
	public string TypeID;
	public ulong FromID;

	#region Calculated

	public bool IsProperty
	{
		get
		{
			// Returns false when there is no shop manager or no shop item for TypeID.
			if (ShopManager.instance != null)
			{
				ShopItem item = ShopManager.instance.GetItemByTypeID(TypeID);
				if (item != null)
					return item.IsProperty;
			}
			return false;
		}
	}
	public bool IsDailyBonus => FromID == 1;

	#endregion
}
