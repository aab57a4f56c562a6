// Stand-in for Tiled2Unity's TiledMap: the component the importer puts on a map prefab, with the
// map's size. On a blank prefab it stays zero, as the missing asset is blank.
using UnityEngine;

namespace Tiled2Unity
{
    public class TiledMap : MonoBehaviour
    {
        public int MapWidthInPixels;
        public int MapHeightInPixels;
    }
}
