/// <summary>
/// A group of the shop (GIFTS/GROUP in the login reply) with its items.
/// </summary>
public class ShopClass
{
    public string ID { get; set; }
    public string Name { get; set; }
    public string Icon { get; set; }
    public bool IsProperty { get; set; }
    /// <summary>
    /// Hidden groups are not offered in the shop; their items can still be owned and shown.
    /// </summary>
    public bool IsHidden { get; set; }
    public bool IsSticky { get; set; }
    public ShopItem[] Items { get; set; }
}
