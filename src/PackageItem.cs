using System;

/**
 * 礼包内的物品
 */
[Serializable]
public class PackageItem
{
    /// <summary>
    /// Item name, e.g. "Coin".
    /// </summary>
    public string type;

    public int qty;
}
