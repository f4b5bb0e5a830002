/*
 * Describes a store entry earned by watching videos or using an offer wall rather than by paying.
 * The base item gets amount 0, no badge and no sale time, and the constructor stores the video
 * reward and offer-wall settings as read-only properties.
 */
using System.Collections.Generic;

public class FreeItem : StoreItem
{
	public FreeItem(string _Icon, string _Title, string _Price, string _ItemID, ItemType _Type, bool _VideoEnabled, int _VideoRewardMaxMultiplier, 
        int _VideoRewardMultiplier, int _VideoRewardAmount, Dictionary<string, Dictionary<string, string>> _VideoProvedersParameters, string _VideoOfferPriority,
        bool _OfferWallEnabled, int _OfferwalMaxReward, string _OfferwallPriotity) : base(_Icon, _Title, _Price, _ItemID, 0, BadgeType.None, _Type, 0d)
	{
		VideoEnabled = _VideoEnabled;
		VideoRewardMaxMultiplier = _VideoRewardMaxMultiplier;
		VideoRewardMultiplier = _VideoRewardMultiplier;
		VideoRewardAmount = _VideoRewardAmount;
		// The nested dictionary is stored by reference, so later changes made by the caller show
		// through this property.
		VideoProviders = _VideoProvedersParameters;
        VideoOfferPriority = _VideoOfferPriority;
        OfferwallPriotity = _OfferwallPriotity;
        OfferWallEnabled = _OfferWallEnabled;
		OfferwalMaxReward = _OfferwalMaxReward;
		// Marks the item as non-default, so StoreItem.SelectDefaultItem never returns it.
		NotDefault = true;
	}

	public bool VideoEnabled { get; private set; }
	public int VideoRewardMaxMultiplier { get; private set; }
	public int VideoRewardMultiplier { get; private set; }
	public int VideoRewardAmount { get; private set; }
	public Dictionary<string, Dictionary<string, string>> VideoProviders { get; private set; }
    public string VideoOfferPriority { get; private set; }
    public string OfferwallPriotity { get; private set; }

    public bool OfferWallEnabled { get; private set; }
	public int OfferwalMaxReward { get; private set; }
}
