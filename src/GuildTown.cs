using System;
using System.Collections.Generic;

/**
 * 这个东西是专门给的地图用的，当不知道哪个公会占领这个坐标的时候建议使用emptyArea
 * 注意：专门给地图(GuildTerritorialMap)用的，不是给LORD_OF_MAP用的。
 */
[Serializable]
public class GuildTown : BaseEntity
{
    /**
 * 如果是特殊坐标，会有值
 */

    public GuildBuildingType specialBuildingType;


    /*
	 * 一个公会的市区所有建筑集合
	 */
    public List<Building> buildings;

    /*
	 * 公会信息，不一定有值的，只有返回地图的时候才需要返回这个值
	 */
    public Guild guild;

    /*
	 * 如果没有战争的话，这个属性就为null了
	 */
    public GuildTownWarInfo warInfo;
}
