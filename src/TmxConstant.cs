/**
 * tmx地图的常量
 */
public class TmxConstant
{
    /// <summary>
    /// Tile size in container units; tile indices convert to positions by multiplying by these.
    /// </summary>
    public static readonly float TILE_WIDTH = 32f;
    public static readonly float TILE_HEIGHT = 32f;
    /// <summary>
    /// Half a tile, 16, so hero waypoints sit at tile centers horizontally.
    /// </summary>
    public static readonly float HERO_OFFSET_X = 0.5f * TILE_WIDTH;
    public static readonly float HERO_OFFSET_Y = 50f;

    /**
     * 可行走的道路格子
     */
    public static readonly int ROAD_GID = 0;
}
