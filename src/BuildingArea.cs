/*
 * Template data for one building on a guild map: its tile position, level, map, owning guild and
 * war state. The war state defaults to Stopped for buildings that cannot be attacked.
 */
using System;

/**
 * 当建筑物的模板数据，专门给地图和战争用的
 */
[Serializable]
public class BuildingArea : BaseEntity
{
    /**
     * 建筑物的x轴
     */
    public int x;
    /**
     * 建筑物的y轴
     */
    public int y;

    /**
     * 建筑等级
     */
    public int level;

    /**
     * 所在地图
     */
    public LomMap map;

    /**
     * 特殊建筑的类型
     */
    public GuildBuildingType specialBuildingType;



    public Guild guild;

    /**
     * 由于市场等士兵是不能攻击的，所有有一个默认值
     */
    public WarStatus warStatus = WarStatus.Stopped;


    /**
     * 建筑物的x轴偏移
     */
    public static readonly int X_OFFSET = 3;
}
