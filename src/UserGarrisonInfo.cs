using System;
using System.Collections.Generic;

/**
 * 这个换个东西用于解析驻军的信息model
 */
[Serializable]
public class UserGarrisonInfo : BaseEntity
{
    /**
	 * 持续攻击时间
	 */
    public long startTime;
    /**
	 * 持续攻击时间
	 */
    public long stopTime;
    /*
	 * 驻军的建筑类型
	 */
    public GuildBuildingType buildingType;
    /*
	 * true表示正在防守，不是给驻军的人看的，给守护建筑物的人看的。
	 */
    public bool started;

    /**
	 * 如果los开始计算派驻点的时候，将Result的信息封装进去
	 */
    public List<GarrisonItem> rewards;
}
