/**
 * 寻路时的节点，记录前一个节点
 */
public class TMXTilePoint
{
    private LomTMXTile tmxTile;
    /// <summary>
    /// Null for the start node of the search; following these links from the reached tile rebuilds
    /// the route backwards.
    /// </summary>
    private TMXTilePoint predecessor;

    public TMXTilePoint(LomTMXTile tmxTile, TMXTilePoint predecessor)
    {
        this.tmxTile = tmxTile;
        this.predecessor = predecessor;
    }

    public LomTMXTile getTmxTile()
    {
        return tmxTile;
    }

    public TMXTilePoint getPredecessor()
    {
        return predecessor;
    }
}
