// Stand-in for the TiledSharp library: reads a TMX map from its XML text (map size, tile size,
// tile layers with their tiles; layer data as XML tiles, CSV, or base64 plain/gzip/zlib).
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Xml.Linq;

namespace TiledSharp
{
    public class TmxList<T> : Collection<T> { }

    public class TmxMap
    {
        public int Width { get; }
        public int Height { get; }
        public int TileWidth { get; }
        public int TileHeight { get; }
        public TmxList<TmxLayer> Layers { get; } = new TmxList<TmxLayer>();

        /// <summary>Parses the TMX document given as text (the callers pass a TextAsset's text).</summary>
        public TmxMap(string xml)
        {
            XElement map = XDocument.Parse(xml).Root;
            Width = (int)map.Attribute("width");
            Height = (int)map.Attribute("height");
            TileWidth = (int)map.Attribute("tilewidth");
            TileHeight = (int)map.Attribute("tileheight");
            foreach (XElement layer in map.Descendants("layer"))
            {
                Layers.Add(new TmxLayer(layer, Width, Height));
            }
        }
    }

    public class TmxLayer
    {
        public string Name { get; }
        /// <summary>Every cell, row by row from the top left; empty cells have Gid 0.</summary>
        public Collection<TmxLayerTile> Tiles { get; } = new Collection<TmxLayerTile>();
        readonly int width;
        readonly int height;

        public TmxLayer(XElement layer, int mapWidth, int mapHeight)
        {
            Name = (string)layer.Attribute("name");
            width = (int?)layer.Attribute("width") ?? mapWidth;
            height = (int?)layer.Attribute("height") ?? mapHeight;
            uint[] gids = ReadGids(layer.Element("data"));
            for (int i = 0; i < gids.Length; i++)
            {
                Tiles.Add(new TmxLayerTile(gids[i], i % width, i / width));
            }
        }

        /// <summary>The tile at a row and column, or null outside the layer.</summary>
        public TmxLayerTile getTile(int row, int col)
        {
            int index = row * width + col;
            return row < 0 || col < 0 || row >= height || col >= width || index >= Tiles.Count ? null : Tiles[index];
        }

        static uint[] ReadGids(XElement data)
        {
            string encoding = (string)data.Attribute("encoding");
            if (encoding == "csv")
            {
                return data.Value.Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries)
                    .Select(uint.Parse).ToArray();
            }
            if (encoding == "base64")
            {
                Stream raw = new MemoryStream(Convert.FromBase64String(data.Value.Trim()));
                string compression = (string)data.Attribute("compression");
                if (compression == "gzip") raw = new GZipStream(raw, CompressionMode.Decompress);
                else if (compression == "zlib") raw = new ZLibStream(raw, CompressionMode.Decompress);
                MemoryStream bytes = new MemoryStream();
                raw.CopyTo(bytes);
                byte[] b = bytes.ToArray();
                return Enumerable.Range(0, b.Length / 4).Select(i => BitConverter.ToUInt32(b, i * 4)).ToArray();
            }
            return data.Elements("tile").Select(t => (uint?)t.Attribute("gid") ?? 0u).ToArray();
        }
    }

    public class TmxLayerTile
    {
        const uint FlipFlags = 0xE0000000;

        /// <summary>The tile id with Tiled's flip bits cleared.</summary>
        public int Gid { get; }
        public int X { get; }
        public int Y { get; }

        public TmxLayerTile(uint id, int x, int y)
        {
            Gid = (int)(id & ~FlipFlags);
            X = x;
            Y = y;
        }
    }
}
