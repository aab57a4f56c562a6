/*
 * Static table of each gear type's display name, grid position on the equip screen and grid
 * number. The static constructor fills it once, and For reads it.
 */
using System.Collections.Generic;

/**
 * 装备类型的可视化配置
 */
public class GearTypeAttributes
{
    /// <summary>
    /// Holds one entry per registered type. A second init for the same type would throw, because
    /// Dictionary.Add rejects repeated keys.
    /// </summary>
    private static Dictionary<GearType, GearTypeAttributes> DATA = new Dictionary<GearType, GearTypeAttributes>();

    /**
     * 装备类型名称
     */
    public string desc;

    /**
     * 装备栏中格子的坐标
     */
    public float gridX;
    public float gridY;

    /**
     * 格子编号，即 UserGearGrid.gridNumber（第二个戒指格为 10）
     */
    public int gridNumber;

    public GearTypeAttributes(string desc, float gridX, float gridY, int gridNumber)
    {
        this.desc = desc;
        this.gridX = gridX;
        this.gridY = gridY;
        this.gridNumber = gridNumber;
    }

    private static void init(GearType type, string desc, float gridX, float gridY, int gridNumber)
    {
        DATA.Add(type, new GearTypeAttributes(desc, gridX, gridY, gridNumber));
    }

    public static GearTypeAttributes For(GearType type)
    {
        // Throws KeyNotFoundException for any type the static constructor did not register.
        return DATA[type];
    }

    /// <summary>
    /// Slots sit on a 110-unit grid, three columns by four rows, around the second ring slot at
    /// (92, 454) that PlayerInfoSceneController places itself.
    /// </summary>
    static GearTypeAttributes()
    {
        // Example: Weapon at (92, 344) sits one 110-unit row below the second ring grid at (92,
        // 454). The columns are x = 92, 202 and 312.
        init(GearType.Weapon, "武器", 92, 344, 1);
        init(GearType.Helmet, "头盔", 202, 454, 2);
        init(GearType.ChestArmor, "胸甲", 202, 344, 3);
        init(GearType.Cuisse, "护腿", 202, 234, 4);
        init(GearType.Ring, "戒指", 92, 234, 5);
        init(GearType.Shield, "盾牌", 312, 344, 6);
        init(GearType.Boot, "靴子", 202, 124, 7);
        init(GearType.Necklace, "项链", 312, 454, 8);
        init(GearType.Glove, "手套", 312, 234, 9);
    }
}
