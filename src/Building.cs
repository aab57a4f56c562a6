using System;

/**
 * 兼职场的显示信息
 */
[Serializable]
public class Building : BaseEntity
{
    /**
     * 建筑等级
     */
    public int level = 0;

    /**
     * 建筑类型
     */
    public GuildBuildingType buildingType;

    /**
     * 如果该建筑被派驻了会有值，反正就为null了
     */
    public UserGarrisonInfo userGarrisonInfo;
}
