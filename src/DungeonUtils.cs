/*
 * Locates special tiles on a dungeon map read through LomTmxHandler by scanning a background layer
 * for a fixed gid. Each finder returns the tile at the same column and row of the collision layer,
 * not the matched background tile, or null when nothing matches.
 */
using System;
using System.Collections.Generic;

[System.CLSCompliant(false)]
public class DungeonUtils
{
	/// <summary>
	/// Gids matched in the background layers: the camp in the last layer, strongholds in the
	/// second-to-last.
	/// </summary>
	private static readonly int CAMP_GID = 33;
	private static readonly int STRONGHOLD_GID = 32;

	public DungeonUtils ()
	{
	}

	/// <summary>
	/// Scans row by row from row 0, left to right, so the first match in that order wins; needs at
	/// least one layer.
	/// </summary>
	public static LomTMXTile findMercenaryCamp(LomTmxHandler lomTmxHandler) {
		LomTMXLayer collisionLayer = lomTmxHandler.getCollisionLayer ();
		List<LomTMXLayer> layers = lomTmxHandler.getLayers ();
		LomTMXLayer backgroundLayer = layers [layers.Count - 1];
		for (int rowIndex = 0; rowIndex < backgroundLayer.TileRows; rowIndex ++) {
			for (int colIndex = 0; colIndex < backgroundLayer.TileCols; colIndex ++) {
				LomTMXTile backgroundTmxTile = backgroundLayer.getTMXTile (colIndex, rowIndex);
				if (backgroundTmxTile != null && backgroundTmxTile.Gid == CAMP_GID) {
					LomTMXTile collisionTmxTile = collisionLayer.getTMXTile (colIndex, rowIndex);
					return collisionTmxTile;
				}
			}
		}
		return null;
	}

	/// <summary>
	/// Same scan against layers[Count - 2], so the map needs at least two layers.
	/// </summary>
	public static LomTMXTile findFirstStronghold(LomTmxHandler lomTmxHandler) {
		LomTMXLayer collisionLayer = lomTmxHandler.getCollisionLayer ();
		List<LomTMXLayer> layers = lomTmxHandler.getLayers ();
		LomTMXLayer backgroundLayer = layers [layers.Count - 2];
		for (int rowIndex = 0; rowIndex < backgroundLayer.TileRows; rowIndex ++) {
			for (int colIndex = 0; colIndex < backgroundLayer.TileCols; colIndex ++) {
				LomTMXTile backgroundTmxTile = backgroundLayer.getTMXTile (colIndex, rowIndex);
				if (backgroundTmxTile != null && backgroundTmxTile.Gid == STRONGHOLD_GID) {
					LomTMXTile collisionTmxTile = collisionLayer.getTMXTile (colIndex, rowIndex);
					return collisionTmxTile;
				}
			}
		}
		return null;
	}

	/// <summary>
	/// Scans rows from the bottom up and returns the first match. Row 0 is checked last.
	/// </summary>
	public static LomTMXTile findLastStronghold(LomTmxHandler lomTmxHandler) {
		LomTMXLayer collisionLayer = lomTmxHandler.getCollisionLayer ();
		List<LomTMXLayer> layers = lomTmxHandler.getLayers ();
		LomTMXLayer backgroundLayer = layers [layers.Count - 2];
		// Columns still run left to right, so within the matched row the leftmost stronghold is
		// returned; with a single stronghold this equals findFirstStronghold.
		for (int rowIndex = backgroundLayer.TileRows - 1; rowIndex >= 0; rowIndex --) {
			for (int colIndex = 0; colIndex < backgroundLayer.TileCols; colIndex ++) {
				LomTMXTile backgroundTmxTile = backgroundLayer.getTMXTile (colIndex, rowIndex);
				if (backgroundTmxTile != null && backgroundTmxTile.Gid == STRONGHOLD_GID) {
					LomTMXTile collisionTmxTile = collisionLayer.getTMXTile (colIndex, rowIndex);
					return collisionTmxTile;
				}
			}
		}
		return null;
	}
}
