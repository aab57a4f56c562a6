using System;
using System.Collections.Generic;

/**
 * 地图
 */
[Serializable]
public class LomMap : BaseEntity
{
    /**
     * 主城在主地图（tag 为 "main"）上的格子坐标；主城的事件格子在其右边 TOWN_OFFSET_X 格
     */
    public static readonly int TOWN_X = 30;
    public static readonly int TOWN_Y = 30;
    public static readonly int TOWN_OFFSET_X = 2;

    public string name;

    /// <summary>
    /// Names the map's prefab (Prefabs/map/) and tmx file; "main" is the main quest map.
    /// </summary>
    public string tag;

    /// <summary>
    /// What stands on the map; sent with the quest data only.
    /// </summary>
    public List<BuildingArea> buildingAreas;
    public List<Teleporter> teleporters;
    public List<GameMine> mines;
}
