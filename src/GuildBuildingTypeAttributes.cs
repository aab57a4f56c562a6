/*
 * Holds client-side display data for guild buildings, keyed by GuildBuildingType: a name, a panel
 * position, descriptions and a special flag. The static constructor registers eight types through
 * init, and For looks one up. Because the table is built in the static constructor, it is complete
 * before the first For call. A type that has no init call makes For throw KeyNotFoundException.
 */
using System.Collections.Generic;

/**
 * 公会建筑的可视化配置
 */
public class GuildBuildingTypeAttributes
{
    /**
     * 由于后续这个静态变量有可能会更新，那么就在这里注入
     * 目前来说，client部分的公会建筑可视数据不是在服务器哪边拿的
     */
    private static Dictionary<GuildBuildingType, GuildBuildingTypeAttributes> DATA = new Dictionary<GuildBuildingType, GuildBuildingTypeAttributes>();

    /**
     * 建筑名称
     */
    public string buildingName;

    /**
     * 坐标 橇
     */
    public float x;
    /**
     * 坐标 纵
     */
    public float y;
    /*
     * 建筑描述
     */
    public string buildingDesc;

    /*
     * 建筑驻守描述
     */
    public string garrisonDesc;

    /*
     * 是否是特殊建筑物
     */
    public bool isSpecial;
	 
    public GuildBuildingTypeAttributes(string buildingName, float x, float y, string buildingDesc, string garrisonDesc, bool  isSpecial)
    {
        this.buildingName = buildingName;
        this.x = x;
        this.y = y;
        this.buildingDesc = buildingDesc;
        this.garrisonDesc = garrisonDesc;
        this.isSpecial = isSpecial;
    }

    /// <summary>
    /// Dictionary.Add throws ArgumentException when a type is registered twice, so each type needs
    /// exactly one init call.
    /// </summary>
    private static void init(GuildBuildingType type, string buildingName, float x, float y, string buildingDesc, string garrisonDesc, bool  isSpecial)
    {
        GuildBuildingTypeAttributes data = new GuildBuildingTypeAttributes(
		buildingName,
		x, y,
		buildingDesc,
		garrisonDesc,
		isSpecial
        );
        DATA.Add(type, data);
    }

    public static GuildBuildingTypeAttributes For(GuildBuildingType type)
    {
        return DATA[type];
    }

    /// <summary>
    /// Runs after the DATA field initializer, which the language orders first, so DATA is never
    /// null here.
    /// </summary>
    static GuildBuildingTypeAttributes() 
    {
        init(GuildBuildingType.AlchemyWorkshop,
            "炼金房",
            50,
            60,
            "炼金房能产出一些必须的物品，公会成员可用贡献币兑换！",
            string.Empty,
			false);

        init(GuildBuildingType.BlessingPond,
            "祝福之池",
            845,
            0,
            "祝福之池可以在一定的时间内提升公会成员的攻击力及生命值！",
            string.Empty,
			false
        );

        // Guardhouse is the only entry with a non-empty garrison description; every other entry
        // passes string.Empty.
        init(GuildBuildingType.Guardhouse,
            "岗哨",
            91,
            401,
            "在城堡遭受攻击时，岗哨能提高己方队伍的防御力！",
            "英雄在此驻守能获得金币作为报酬！",
			false
        );

        init(GuildBuildingType.HonorHall, 
            "荣誉大厅",
            481,
            359,
            "荣誉大厅记录公会取得的荣誉，并且增加连胜效果的时间！",
            string.Empty,
			false
        );

        init(GuildBuildingType.MageGuild,
            "魔法行会",
            895,
            260,
            "魔法行会能提升公会成员的魔法伤害！",
            string.Empty,
			false
        );

        // This entry and the next two are the only ones registered with isSpecial true.
        init(GuildBuildingType.Marketplace,
            "市场",
            241,
            114,
            "在市场中可以进行物品兑换！",
            string.Empty,
			true
        );

        init(GuildBuildingType.MysticPond,
            "魔幻池",
            263,
            120,
            "魔幻池每隔一段时间就会为公会随机生产一些宝物！",
            string.Empty,
			true
        );

        init(GuildBuildingType.ResourceWorkshop,
            "资源加工场",
            315,
            105,
			"资源加工场能提升资源收集的效率！",
            string.Empty,
			true
        );
    }
}
