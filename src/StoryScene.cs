using System;
using System.Collections.Generic;

/**
 * 剧情的一幕：在某张地图的某个格子上发生
 */
[Serializable]
public class StoryScene
{
    public string title;

    /// <summary>
    /// The map and the tile (column x, row y) where the scene takes place.
    /// </summary>
    public LomMap map;
    public int x;
    public int y;

    public List<StoryDialog> dialogs;
}
