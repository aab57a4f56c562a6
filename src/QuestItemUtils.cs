/*
 * Creates quest map reward visuals inside a UI container at anchored coordinates, loading resource
 * prefabs from Prefabs/quest and falling back to a treasure box prefab. CreateQuestTreasureItem
 * picks only among prefabs, boxing every item its attributes mark as in-box; CreateQuestItem also
 * produces sprite images for non-resource rewards. CommonQuestItemUtils uses this class's treasure
 * box as its own fallback.
 */
using UnityEngine;

[System.CLSCompliant(false)]
public class QuestItemUtils
{
	public QuestItemUtils ()
	{
	}

	/// <summary>
	/// Loads, instantiates, parents and positions the prefab; every prefab-based creator in this
	/// class goes through here.
	/// </summary>
	static GameObject CreateQuestItem(GameObject container, float x, float y, string path) {
		GameObject questItem = (GameObject) GameObject.Instantiate (Resources.Load (path));
		questItem.transform.SetParent (container.transform);
		RectTransform rectTransform = questItem.GetComponent<RectTransform> ();
		rectTransform.anchoredPosition = new Vector2 (x, y);
		return questItem;
	}

	/// <summary>
	/// Also the default for both dispatchers and for CommonQuestItemUtils.
	/// </summary>
	public static GameObject CreateQuestTreasureBox(GameObject container, float x, float y) {
		return CreateQuestItem(container, x, y, "Prefabs/quest/QuestTreasureBox");
	}
	
	public static GameObject CreateQuestTreasureDiamond(GameObject container, float x, float y) {
		return CreateQuestItem(container, x, y, "Prefabs/quest/QuestTreasureDiamond");
	}
	
	public static GameObject CreateQuestTreasureMineral(GameObject container, float x, float y) {
		return CreateQuestItem(container, x, y, "Prefabs/quest/QuestTreasureMineral");
	}
	
	public static GameObject CreateQuestTreasureWood(GameObject container, float x, float y) {
		return CreateQuestItem(container, x, y, "Prefabs/quest/QuestTreasureWood");
	}

	public static GameObject CreateQuestTreasureCrystal(GameObject container, float x, float y) {
		return CreateQuestItem(container, x, y, "Prefabs/quest/QuestTreasureCrystal");
	}

	/// <summary>
	/// The in-box check comes first, so a resource kind flagged as in-box still shows as a box. The
	/// returned objects are already placed by the helper, so no positioning follows.
	/// </summary>
	public static GameObject CreateQuestTreasureItem(TileItem tileItem, GameObject container, float x, float y) {
		var tileItemAttributes = TileItemAttributes.For (tileItem);
		if (tileItemAttributes.isInbox) {
			return CreateQuestTreasureBox (container, x, y);
		}
		switch (tileItem) {
		case TileItem.Crystal: {
			return CreateQuestTreasureCrystal(container, x, y);
		}
		case TileItem.Mineral: {
			return CreateQuestTreasureMineral(container, x, y);
		}
		case TileItem.Wood: {
			return CreateQuestTreasureWood(container, x, y);
		}
		case TileItem.PileOfDiamond: {
			return CreateQuestTreasureDiamond(container, x, y);
		}
		// Non-resource kinds also get the box.
		default: {
			return CreateQuestTreasureBox(container, x, y);
		}
		}
	}

	/// <summary>
	/// Same dispatch as CommonQuestItemUtils.CreateQuestItem but with quest prefabs; Coin has no
	/// case here and falls to the box. Sprite images are created without a container, so the lines
	/// after the switch place them.
	/// </summary>
	public static GameObject CreateQuestItem(TileItem tileItem, GameObject container, float x, float y) {
		GameObject questItem;
		switch (tileItem) {
		case TileItem.Crystal: {
			questItem = CreateQuestTreasureCrystal(container, x, y);
			break;
		}
		case TileItem.Mineral: {
			questItem = CreateQuestTreasureMineral(container, x, y);
			break;
		}
		case TileItem.Wood: {
			questItem = CreateQuestTreasureWood(container, x, y);
			break;
		}
		case TileItem.PileOfDiamond: {
			questItem = CreateQuestTreasureDiamond(container, x, y);
			break;
		}
		case TileItem.Stamina: {
			questItem = ImageUtils.UIImageFromSprite("common/common_stamina");
			break;
		}
		case TileItem.Ticket: {
			questItem = ImageUtils.UIImageFromSprite("common/common_arena_ticket");
			break;
		}
		case TileItem.CoinBag: {
			questItem = ImageUtils.UIImageFromSprite("common/common_coin_bag");
			break;
		}
		case TileItem.SummonStone: {
			questItem = ImageUtils.UIImageFromSprite("common/common_summon_stone_big");
			break;
		}
		case TileItem.SummonCharm: {
			questItem = ImageUtils.UIImageFromSprite("common/common_summon_charm_big");
			break;
		}
		case TileItem.Diamond: {
			questItem = ImageUtils.UIImageFromSprite("common/common_diamond_big");
			break;
		}
		case TileItem.ContinuousWin: {
			questItem = ImageUtils.UIImageFromSprite("common/common_continuous_win");
			break;
		}
		case TileItem.GearMaterial: {
			questItem = ImageUtils.UIImageFromSprite("gear/gearMaterial");
			break;
		}
		case TileItem.DungeonKey: {
			questItem = ImageUtils.UIImageFromSprite("common/common_dungeon_key");
			break;
		}
		case TileItem.InvisibilityPotion: {
			questItem = ImageUtils.UIImageFromSprite("common/common_invisibility_potion");
			break;
		}
		default: {
			questItem = CreateQuestTreasureBox(container, x, y);
			break;
		}

		}
		// Re-parents and positions every result; for prefab kinds this repeats the helper's
		// placement.
		questItem.transform.SetParent (container.transform);
		RectTransform rectTransform = questItem.GetComponent<RectTransform> ();
		rectTransform.anchoredPosition = new Vector2 (x, y);
		return questItem;
	}
}
