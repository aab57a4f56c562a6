using System;
using System.Collections.Generic;

/**
 * 商店出售的礼包
 */
[Serializable]
public class PackageProduct : BaseEntity
{
    public List<PackageItem> items;

    /// <summary>
    /// Price in diamonds.
    /// </summary>
    public int priceAfterDiscount;
}
