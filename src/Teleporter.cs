using System;

/**
 * 传送门：站在 map 上的 (x, y) 格子，通往另一张地图上的传送门 to
 */
[Serializable]
public class Teleporter : BaseEntity
{
    public string name;

    /// <summary>
    /// Tile column and row on the map.
    /// </summary>
    public int x;
    public int y;

    public LomMap map;

    /// <summary>
    /// The teleporter it leads to; from /quest/teleporters only its id is read.
    /// </summary>
    public Teleporter to;
}
