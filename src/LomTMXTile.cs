/**
 * tmx地图上的一个格子
 */
public class LomTMXTile
{
    /// <summary>
    /// Global tile id from the TMX layer; findPath treats a tile as road when this equals
    /// TmxConstant.ROAD_GID.
    /// </summary>
    private int gid;
    private int row;
    private int col;

    /// <summary>
    /// No Equals override, so sets and dictionaries keyed by tiles match instances, not
    /// coordinates.
    /// </summary>
    public LomTMXTile(int row, int col, int gid)
    {
        this.gid = gid;
        this.row = row;
        this.col = col;
    }

    public int Gid
    {
        get { return gid; }
        set { gid = value; }
    }

    public int Row
    {
        get { return row; }
        set { row = value; }
    }

    public int Col
    {
        get { return col; }
        set { col = value; }
    }
}
