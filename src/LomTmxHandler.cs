/*
 * Loads a TMX map from Resources, keeps its first layer as the collision grid, and plans hero
 * movement on it. findPath runs a breadth-first search over road tiles and turns the route into
 * container positions. It stores the route tiles in pathTiles, which the next call clears.
 * createPathTag and createPathEndTag read those waypoints to place direction and end marker
 * sprites under a container. The event collections are exposed live for callers to fill, and
 * createPathEndTag consults EventTiles to pick its sprite.
 */
using System.Collections.Generic;
using System.Text;
using TiledSharp;
using UnityEngine;

/**
 * 加载tmx地图，负责寻路和路径标记
 */
[System.CLSCompliant(false)]
public class LomTmxHandler
{
    /**
     * 方向编号对应的名称，0表示转向
     */
    private static readonly string[] DIRECTIONS = new string[] { "2", "up", "right", "down", "left" };

    private string mapName;
    private LomTMXLayer collisionLayer;
    private RectTransform containerRectTransform;
    private GameObject scrollPanel;

    /// <summary>
    /// The collision layer always comes first; further layers are added only when the constructor
    /// is asked to load all of them.
    /// </summary>
    private List<LomTMXLayer> layers = new List<LomTMXLayer>();
    /// <summary>
    /// Holds the tiles of the last route from findPath, start first. It is cleared at the start of
    /// each call, so a list obtained from getPathTiles changes when findPath runs again.
    /// </summary>
    private List<LomTMXTile> pathTiles = new List<LomTMXTile>();
    private HashSet<LomTMXTile> eventTiles = new HashSet<LomTMXTile>();
    private Dictionary<GameObject, LomTMXTile> eventObjectTileMapping = new Dictionary<GameObject, LomTMXTile>();
    private Dictionary<LomTMXTile, QuestHeroStatus> eventHandlerMapping = new Dictionary<LomTMXTile, QuestHeroStatus>();
    private Dictionary<LomTMXTile, object> eventDatas = new Dictionary<LomTMXTile, object>();
    private Dictionary<QuestHeroStatus, Dictionary<int, GameObject>> eventIdObjectMapping = new Dictionary<QuestHeroStatus, Dictionary<int, GameObject>>();
    private Dictionary<string, Canvas> layerCanvas = new Dictionary<string, Canvas>();

    public LomTmxHandler(LomMap lomMap, GameObject scrollPanel) : this(lomMap, scrollPanel, false)
    {
    }

    public LomTmxHandler(LomMap lomMap, GameObject scrollPanel, bool shouldInitAllLayer)
    {
        string tag = lomMap.tag;
        // A tag of "main" loads tmx/lom; any other tag loads tmx/ followed by the tag itself.
        if (tag.Equals("main"))
        {
            mapName = "lom";
        }
        else
        {
            mapName = tag;
        }
        this.scrollPanel = scrollPanel;
        // The container transform must be set before the layers are built, since each LomTMXLayer
        // keeps it for scene-to-tile conversion.
        containerRectTransform = scrollPanel.GetComponent<RectTransform>();
        TextAsset tmxAsset = Resources.Load<TextAsset>("tmx/" + mapName);
        TmxMap tmxMap = new TmxMap(tmxAsset.text);
        TmxList<TmxLayer> tmxLayers = tmxMap.Layers;
        // Layer 0 of the TMX file is always the collision layer, so the loop below starts at index
        // 1.
        initCollisionLayer(tmxMap, tmxLayers[0]);
        if (shouldInitAllLayer)
        {
            for (int i = 1; i < tmxLayers.Count; i++)
            {
                layers.Add(initLayer(tmxMap, tmxLayers[i]));
            }
        }
    }

    private void initCollisionLayer(TmxMap tmxTiledMap, TmxLayer tmxLayer)
    {
        collisionLayer = new LomTMXLayer(tmxTiledMap, tmxLayer, containerRectTransform);
        layers.Add(collisionLayer);
    }

    private LomTMXLayer initLayer(TmxMap tmxTiledMap, TmxLayer tmxLayer)
    {
        return new LomTMXLayer(tmxTiledMap, tmxLayer, containerRectTransform);
    }

    /**
     * 在碰撞层的道路上广度优先寻路（八个方向）
     */
    public MovePath findPath(LomTMXTile currentTile, LomTMXTile destTile)
    {
        pathTiles.Clear();
        // Both tiles are looked up again on the collision layer by column and row, so tiles from
        // any layer of the same map can be passed.
        LomTMXTile startTile = collisionLayer.getTMXTile(currentTile.Col, currentTile.Row);
        LomTMXTile endTile = collisionLayer.getTMXTile(destTile.Col, destTile.Row);
        TMXTilePoint point = new TMXTilePoint(startTile, null);
        Queue<TMXTilePoint> queue = new Queue<TMXTilePoint>();
        queue.Enqueue(point);
        HashSet<LomTMXTile> visited = new HashSet<LomTMXTile>();
        // Tiles are marked visited when they are queued, not when dequeued, so each tile is queued
        // at most once.
        visited.Add(startTile);
        // If the destination is never reached, the loop ends when the queue empties, and point
        // holds the last tile explored. The route then leads there instead of to the destination.
        while (queue.Count > 0)
        {
            point = queue.Dequeue();
            LomTMXTile tile = point.getTmxTile();
            int row = tile.Row;
            int col = tile.Col;
            if (tile == endTile)
            {
                break;
            }
            // The order of these eight calls decides which of several equally short routes is
            // found, and a diagonal step counts the same as a straight one. At the map edge, the
            // clamped lookups land on the tile itself or on a neighbor already checked in this
            // iteration, so they add no extra moves.
            visitIfRoad(collisionLayer.getTMXTile(col, row - 1), point, queue, visited);
            visitIfRoad(collisionLayer.getTMXTile(col - 1, row), point, queue, visited);
            visitIfRoad(collisionLayer.getTMXTile(col + 1, row), point, queue, visited);
            visitIfRoad(collisionLayer.getTMXTile(col, row + 1), point, queue, visited);
            visitIfRoad(collisionLayer.getTMXTile(col - 1, row - 1), point, queue, visited);
            visitIfRoad(collisionLayer.getTMXTile(col + 1, row - 1), point, queue, visited);
            visitIfRoad(collisionLayer.getTMXTile(col - 1, row + 1), point, queue, visited);
            visitIfRoad(collisionLayer.getTMXTile(col + 1, row + 1), point, queue, visited);
        }

        Stack<LomTMXTile> route = new Stack<LomTMXTile>();
        // Walks predecessors back from the final tile; the stack reverses the order, so popping
        // yields the tiles from start to end.
        route.Push(point.getTmxTile());
        while (point.getPredecessor() != null)
        {
            point = point.getPredecessor();
            route.Push(point.getTmxTile());
            if (point.getTmxTile() == startTile)
            {
                break;
            }
        }

        // When start and destination are the same tile, the path holds a single waypoint.
        MovePath path = new MovePath(route.Count);
        while (route.Count > 0)
        {
            LomTMXTile tile = route.Pop();
            pathTiles.Add(tile);
            // Each position is the tile's bottom-left corner plus the hero offsets: with 10 rows,
            // the tile at row 2, column 3 gives x 96 + 16 = 112 and y 7 * 32 + 50 = 274.
            float x = collisionLayer.getTileX(tile.Col) + TmxConstant.HERO_OFFSET_X;
            float y = collisionLayer.getTileY(tile.Row) + TmxConstant.HERO_OFFSET_Y;
            path.To(new Vector2(x, y));
        }
        return path;
    }

    private void visitIfRoad(LomTMXTile tile, TMXTilePoint predecessor, Queue<TMXTilePoint> queue, HashSet<LomTMXTile> visited)
    {
        // Only non-null tiles whose gid equals ROAD_GID are walkable. The start tile is never
        // checked, but the destination must be a road tile to be reached, unless it is the start.
        if (tile != null && tile.Gid == TmxConstant.ROAD_GID && !visited.Contains(tile))
        {
            visit(tile, predecessor, queue);
            visited.Add(tile);
        }
    }

    private void visit(LomTMXTile pointTmxTile, TMXTilePoint predecessor, Queue<TMXTilePoint> queue)
    {
        TMXTilePoint point = new TMXTilePoint(pointTmxTile, predecessor);
        queue.Enqueue(point);
    }

    /**
     * 在路径终点放置标记
     */
    public GameObject createPathEndTag(GameObject container, MovePath path, LomTMXTile destTile)
    {
        // Uses the last two waypoints to tell the direction of arrival.
        int lastIndex = path.GetLength() - 1;
        Vector2 endPoint = path.GetWaypoint(lastIndex);
        Vector2 previousPoint = path.GetWaypoint(lastIndex - 1);
        float fromX = previousPoint.x;
        float fromY = previousPoint.y;
        float toX = endPoint.x;
        float toY = endPoint.y;
        PathTags tag = PathTags.QUEST_PATH_TAG_LEFT_END;
        // Membership is checked by tile instance, so destTile must be the same object that was
        // added to EventTiles.
        bool isEventTile = EventTiles.Contains(destTile);
        bool flip = false;
        // When the last two waypoints coincide, the plain left end tag is kept unflipped, whatever
        // isEventTile is.
        if (fromX != toX || fromY != toY)
        {
            tag = isEventTile ? PathTags.QUEST_PATH_TAG_LEFT_TREASURE : PathTags.QUEST_PATH_TAG_LEFT_END;
            // 从左边或正上下方向到达时，标记需要水平翻转
            flip = fromX <= toX;
        }
        // The lowercased enum name is the sprite name under quest/.
        string tagName = tag.ToString().ToLower();
        GameObject tagObject = ImageUtils.UIImageFromSprite("quest/" + tagName);
        tagObject.transform.SetParent(container.transform);
        RectTransform rectTransform = tagObject.GetComponent<RectTransform>();
        rectTransform.anchoredPosition = new Vector2(toX, toY - 22f);
        if (flip)
        {
            rectTransform.localScale = new Vector3(-1f, 1f, 1f);
        }
        return tagObject;
    }

    /**
     * 在路径的某个点上放置方向标记
     */
    public GameObject createPathTag(GameObject container, int index, MovePath path, bool isStaminaNotEnough)
    {
        float offsetY = -30f;
        // Compares the waypoints two steps before and two steps after index, so index needs two
        // waypoints on each side.
        Vector2 previousPoint = path.GetWaypoint(index - 2);
        Vector2 currentPoint = path.GetWaypoint(index);
        Vector2 nextPoint = path.GetWaypoint(index + 2);
        string fromCode = getDirectionCode(previousPoint.x, previousPoint.y, currentPoint.x, currentPoint.y);
        string toCode = getDirectionCode(currentPoint.x, currentPoint.y, nextPoint.x, nextPoint.y);

        StringBuilder directionCodes = new StringBuilder(5);
        // A straight segment yields just toCode. A change of direction yields fromCode, the digit
        // 0, then toCode, and 0 later becomes the "2" joining part of the sprite name.
        if (!toCode.Equals(fromCode))
        {
            // Between two diagonals, the shared axis is kept: from 21 to 23 both contain 2, so
            // fromCode becomes 2. Diagonals with no shared digit, such as 21 to 43, throw.
            if (fromCode.Length == 2 && toCode.Length == 2)
            {
                for (int i = 0; i < fromCode.Length; i++)
                {
                    string part = fromCode.Substring(i, 1);
                    if (toCode.IndexOf(part) >= 0)
                    {
                        fromCode = part;
                        break;
                    }
                }
                if (fromCode.Length == 2)
                {
                    throw new System.Exception("Found unexpected direction:" + fromCode + "to" + toCode);
                }
            }
            directionCodes.Append(fromCode);
            directionCodes.Append(0);
        }
        directionCodes.Append(toCode);

        string codes = directionCodes.ToString();
        StringBuilder tagName = new StringBuilder(25);
        for (int i = 0; i < codes.Length; i++)
        {
            // Each digit indexes DIRECTIONS: the codes 2023 give right, 2, right and down, so the
            // name is right2rightdown.
            int direction = int.Parse(codes.Substring(i, 1));
            tagName.Append(DIRECTIONS[direction]);
        }
        // Right-angle turns collapse to their final direction: codes 203 give right2down, which
        // becomes down.
        string name = simplifyTurn(tagName.ToString());

        // A turn from a straight line into a downward diagonal sits lower, at -35, and one into an
        // upward diagonal sits higher, at -25; every other tag uses -30.
        if (name.Equals("left2leftdown") || name.Equals("right2rightdown"))
        {
            offsetY = -35f;
        }
        else if (name.Equals("left2leftup") || name.Equals("right2rightup"))
        {
            offsetY = -25f;
        }
        if (isStaminaNotEnough)
        {
            // Picks the sprite from the sne subfolder when isStaminaNotEnough is true.
            name = "sne/" + name;
        }

        GameObject tagObject = ImageUtils.UIImageFromSprite("quest/path/" + name);
        tagObject.transform.SetParent(container.transform);
        RectTransform rectTransform = tagObject.GetComponent<RectTransform>();
        rectTransform.anchoredPosition = new Vector2(currentPoint.x, currentPoint.y + offsetY);
        return tagObject;
    }

    /**
     * 方向编号：1上，2右，3下，4左，两位数表示斜向
     */
    private static string getDirectionCode(float fromX, float fromY, float toX, float toY)
    {
        // Y grows upward in container space, so fromY < toY counts as up. Diagonal codes put the
        // horizontal digit first, as in 41 for left and up.
        if (fromX > toX && fromY < toY) return "41";
        if (fromX == toX && fromY < toY) return "1";
        if (fromX < toX && fromY < toY) return "21";
        if (fromX > toX && fromY == toY) return "4";
        if (fromX < toX && fromY == toY) return "2";
        if (fromX > toX && fromY > toY) return "43";
        if (fromX == toX && fromY > toY) return "3";
        if (fromX < toX && fromY > toY) return "23";
        return "test";
    }

    /**
     * 直角转弯只显示最终方向
     */
    private static string simplifyTurn(string name)
    {
        switch (name)
        {
            case "up2left":
            case "down2left":
                return "left";
            case "up2right":
            case "down2right":
                return "right";
            case "left2down":
            case "right2down":
                return "down";
            case "left2up":
            case "right2up":
                return "up";
            default:
                return name;
        }
    }

    public List<LomTMXTile> getPathTiles()
    {
        return pathTiles;
    }

    public LomTMXLayer getCollisionLayer()
    {
        return collisionLayer;
    }

    public List<LomTMXLayer> getLayers()
    {
        return layers;
    }

    public Canvas getHillLayerCanvas()
    {
        // The canvas is created on the first call with sorting order 31 and reused on later calls.
        string key = "hill";
        if (!layerCanvas.ContainsKey(key))
        {
            Canvas canvas = createLayerCanvas(31);
            layerCanvas.Add(key, canvas);
        }
        return layerCanvas[key];
    }

    private Canvas createLayerCanvas(int sortingOrder)
    {
        GameObject canvasObject = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("Prefabs/quest/LayerCanvas"));
        RectTransform rectTransform = canvasObject.GetComponent<RectTransform>();
        Vector2 anchoredPosition = rectTransform.anchoredPosition;
        Vector2 sizeDelta = rectTransform.sizeDelta;
        Canvas canvas = canvasObject.GetComponent<Canvas>();
        // SetParent keeps the world position by default, which changes local layout values, so the
        // prefab's anchored position and size saved above are restored afterward.
        canvas.transform.SetParent(scrollPanel.transform);
        canvas.sortingOrder = sortingOrder;
        rectTransform.anchoredPosition = anchoredPosition;
        rectTransform.sizeDelta = sizeDelta;
        return canvas;
    }

    /// <summary>
    /// Returned as the live set, so tiles that callers add are seen by createPathEndTag.
    /// </summary>
    public HashSet<LomTMXTile> EventTiles
    {
        get { return eventTiles; }
    }

    public Dictionary<GameObject, LomTMXTile> EventObjectTileMapping
    {
        get { return eventObjectTileMapping; }
    }

    public Dictionary<LomTMXTile, QuestHeroStatus> EventHandlerMapping
    {
        get { return eventHandlerMapping; }
    }

    public Dictionary<LomTMXTile, object> EventDatas
    {
        get { return eventDatas; }
    }

    public Dictionary<QuestHeroStatus, Dictionary<int, GameObject>> EventIdObjectMapping
    {
        get { return eventIdObjectMapping; }
    }
}
