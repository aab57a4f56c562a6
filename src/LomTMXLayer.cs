/*
 * Builds a grid of tiles from one TMX layer and converts between tile indices and positions inside
 * the map container. Rows count from the top, while positions have y growing upward from the map's
 * bottom-left corner, so the row-based conversions flip the index. Every lookup clamps its indices
 * to the grid.
 */
using TiledSharp;
using UnityEngine;

/**
 * tmx地图的一个图层
 */
[System.CLSCompliant(false)]
public class LomTMXLayer
{
    private LomTMXTile[,] tiles;
    private RectTransform containerRectTransform;
    private float mapWidth;
    private float mapHeight;
    private float mapPositionOffsetX;
    private float mapPositionOffsetY;
    private int tileRows;
    private int tileCols;

    public LomTMXLayer(TmxMap tmxTiledMap, TmxLayer tmxLayer, RectTransform containerRectTransform)
    {
        this.containerRectTransform = containerRectTransform;
        tileRows = tmxTiledMap.Height;
        tileCols = tmxTiledMap.Width;
        mapWidth = tmxTiledMap.Width * TmxConstant.TILE_WIDTH;
        mapHeight = tmxTiledMap.Height * TmxConstant.TILE_HEIGHT;
        mapPositionOffsetX = mapWidth * 0.5f;
        mapPositionOffsetY = mapHeight * 0.5f;
        // A cell stays null where the source layer has no tile, so lookups can return null.
        tiles = new LomTMXTile[tileRows, tileCols];
        for (int row = 0; row < tileRows; row++)
        {
            for (int col = 0; col < tileCols; col++)
            {
                TmxLayerTile layerTile = tmxLayer.getTile(row, col);
                if (layerTile != null)
                {
                    tiles[row, col] = new LomTMXTile(row, col, layerTile.Gid);
                }
            }
        }
    }

    public float getTileX(int pTileColumn)
    {
        return pTileColumn * TmxConstant.TILE_WIDTH;
    }

    public float getTileY(int pTileRow)
    {
        // Flips the row into a bottom-up position: with 10 rows, row 0 gives 9 * 32 = 288 and row
        // 9 gives 0.
        return (tileRows - pTileRow - 1) * TmxConstant.TILE_HEIGHT;
    }

    /**
     * 超出地图范围的坐标会被限制在边界上
     */
    public LomTMXTile getTMXTile(int pTileColumn, int pTileRow)
    {
        int col = pTileColumn < 0 ? 0 : pTileColumn;
        col = col >= tileCols ? tileCols - 1 : col;
        int row = pTileRow < 0 ? 0 : pTileRow;
        row = row >= tileRows ? tileRows - 1 : row;
        return tiles[row, col];
    }

    public LomTMXTile getTMXTileAt(Vector3 scenePosition)
    {
        Vector3 localPosition = containerRectTransform.InverseTransformPoint(scenePosition);
        // Container local space is centered on the map, so adding half the map size moves the
        // origin to the bottom-left corner.
        int col = getTileColumnFromLocalX(localPosition.x + mapPositionOffsetX);
        int row = getTileRowFromLocalY(localPosition.y + mapPositionOffsetY);
        return getTMXTile(col, row);
    }

    /// <summary>
    /// Takes coordinates already measured from the map's bottom-left corner; unlike getTMXTileAt,
    /// it adds no offset.
    /// </summary>
    public LomTMXTile getTMXTileAtLocal(Vector2 localPositon)
    {
        int col = getTileColumnFromLocalX(localPositon.x);
        int row = getTileRowFromLocalY(localPositon.y);
        return getTMXTile(col, row);
    }

    private int getTileRowFromLocalY(float pLocalY)
    {
        // Reuses the column conversion to get a bottom-up index, then flips it: with 10 rows, y 40
        // gives 1, so the row is 8.
        return tileRows - getTileColumnFromLocalX(pLocalY) - 1;
    }

    private int getTileColumnFromLocalX(float pLocalX)
    {
        // The cast truncates toward zero: 70 gives 2, and -10 gives 0 rather than -1.
        return (int)(pLocalX / TmxConstant.TILE_WIDTH);
    }

    public int TileRows
    {
        get { return tileRows; }
    }

    public int TileCols
    {
        get { return tileCols; }
    }
}
