/*
 * Holds the display settings for each mine type in a static table. The static constructor fills
 * the table once, and For looks types up in it, so nothing adds entries after type initialization.
 */
using System.Collections.Generic;

/**
 * 矿点类型的可视化配置
 */
public class MineTypeAttributes
{
    /// <summary>
    /// Keyed by MineType; init uses Add, so registering one type twice throws.
    /// </summary>
    private static Dictionary<MineType, MineTypeAttributes> DATA = new Dictionary<MineType, MineTypeAttributes>();

    /**
     * 矿点名称
     */
    public string mineDesc;

    /**
     * 产出的资源名称
     */
    public string mineName;

    /**
     * 矿点事件格子相对矿点格子的偏移
     */
    public int xOffset;
    public int yOffset;

    public MineTypeAttributes(string mineDesc, string mineName, int xOffset, int yOffset)
    {
        this.mineDesc = mineDesc;
        this.mineName = mineName;
        this.xOffset = xOffset;
        this.yOffset = yOffset;
    }

    private static void init(MineType type, string mineDesc, string mineName, int xOffset, int yOffset)
    {
        DATA.Add(type, new MineTypeAttributes(mineDesc, mineName, xOffset, yOffset));
    }

    /// <summary>
    /// Throws KeyNotFoundException for a type the static constructor did not register.
    /// </summary>
    public static MineTypeAttributes For(MineType type)
    {
        return DATA[type];
    }

    /// <summary>
    /// Every mine's event tile is the tile right of the mine's own.
    /// </summary>
    static MineTypeAttributes()
    {
        init(MineType.Wood, "伐木场", "木材", 1, 0);
        init(MineType.Mineral, "矿石场", "矿石", 1, 0);
        init(MineType.Crystal, "水晶矿", "水晶", 1, 0);
        init(MineType.Diamond, "钻石矿", "钻石", 1, 0);
        init(MineType.PersonalDiamond, "个人钻石矿", "钻石", 1, 0);
    }
}
