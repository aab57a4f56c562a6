/*
 * Marks each tile item as either kept by the player or converted, in a static table. The static
 * constructor fills the table once, and For reads it.
 */
using System.Collections.Generic;

/**
 * 地图物品的属性
 */
public class TileItemAttributes
{
    /// <summary>
    /// init adds with Dictionary.Add, so a duplicate item throws during type initialization.
    /// </summary>
    private static Dictionary<TileItem, TileItemAttributes> DATA = new Dictionary<TileItem, TileItemAttributes>();

    /**
     * true：物品归玩家（放入宝箱）；false：公会资源，换成公会贡献币
     */
    public bool isInbox;

    public TileItemAttributes(bool isInbox)
    {
        this.isInbox = isInbox;
    }

    private static void init(TileItem item, bool isInbox)
    {
        DATA.Add(item, new TileItemAttributes(isInbox));
    }

    /// <summary>
    /// Throws KeyNotFoundException for any TileItem value not registered in the static constructor.
    /// </summary>
    public static TileItemAttributes For(TileItem item)
    {
        return DATA[item];
    }

    /// <summary>
    /// Wood, Mineral, Crystal and PileOfDiamond are the guild resources.
    /// </summary>
    static TileItemAttributes()
    {
        init(TileItem.Ticket, true);
        init(TileItem.Stamina, true);
        init(TileItem.CoinBag, true);
        init(TileItem.Card, true);
        init(TileItem.SummonCharm, true);
        init(TileItem.SummonStone, true);
        init(TileItem.Diamond, true);
        init(TileItem.ContinuousWin, true);
        // PileOfDiamond is false like the three raw resources, unlike Diamond, which the player
        // keeps.
        init(TileItem.PileOfDiamond, false);
        init(TileItem.Wood, false);
        init(TileItem.Mineral, false);
        init(TileItem.Crystal, false);
        init(TileItem.GearMaterial, true);
        init(TileItem.DungeonKey, true);
        init(TileItem.DungeonGear, true);
        init(TileItem.Coin, true);
        init(TileItem.InvisibilityPotion, true);
    }
}
