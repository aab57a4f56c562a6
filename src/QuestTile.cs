/*
 * A map tile, given by column and row, and the item on it.
 */
using System;

/**
 * 地图上放有物品的格子
 */
[Serializable]
public class QuestTile
{
    public int col;
    public int row;

    public TileItem item;
}
