using System;
using System.Collections.Generic;

/**
 * 地牢地图数据（/dungeon/quest-data）
 */
[Serializable]
public class DungeonQuestData
{
    public LomMap map;

    /// <summary>
    /// The hero's tile.
    /// </summary>
    public int col;
    public int row;

    /// <summary>
    /// Tiles holding an item; DungeonNPC tiles get a monster.
    /// </summary>
    public List<QuestTile> roadTiles;

    /// <summary>
    /// 地牢层数，1 到 6
    /// </summary>
    public int sceneNumber;
}
