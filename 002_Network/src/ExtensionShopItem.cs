namespace hater
{
    /// <summary>
    /// Null tests for shop items, in the style the UI nodes use.
    /// </summary>
    public static class ExtensionShopItem
    {
        public static bool IsNULL(this ShopItem _Item)
        {
            return _Item == null;
        }

        public static bool IsNotNULL(this ShopItem _Item)
        {
            return _Item != null;
        }
    }
}
