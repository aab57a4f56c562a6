using System;

/**
 * 地图上的矿点
 */
[Serializable]
public class GameMine : BaseEntity
{
    public MineType type;

    /// <summary>
    /// Tile column and row on the map.
    /// </summary>
    public int col;
    public int row;

    /// <summary>
    /// 存量
    /// </summary>
    public int amount;

    /// <summary>
    /// 矿主; every mine has one.
    /// </summary>
    public User owner;

    /// <summary>
    /// Copies the server's fresh values into this instance, which the map keeps.
    /// </summary>
    public void update(GameMine mine)
    {
        type = mine.type;
        col = mine.col;
        row = mine.row;
        amount = mine.amount;
        owner = mine.owner;
    }
}
