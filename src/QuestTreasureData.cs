using System;
using System.Collections.Generic;

/**
 * 野外地图数据：地图、宝箱格子和英雄所在格子
 */
[Serializable]
public class QuestTreasureData
{
    public LomMap map;

    /// <summary>
    /// Treasure tiles, in the order QuestResult.treasureIndex counts; may be null.
    /// </summary>
    public List<QuestTile> questTiles;

    /// <summary>
    /// The hero's tile.
    /// </summary>
    public int col;
    public int row;

    /// <summary>
    /// True while the dungeon gate opens once without a key (the name is spelled as the server
    /// sends it).
    /// </summary>
    public bool dongeonFree;

    /// <summary>
    /// Sent back with every move.
    /// </summary>
    public int version;
}
