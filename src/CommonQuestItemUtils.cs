/*
 * Creates quest reward visuals under a UI container at given anchored coordinates. Resource items
 * such as crystal, mineral, wood and diamond piles come from prefabs under Prefabs/common; other
 * reward kinds become sprite images from ImageUtils, and unmatched kinds fall back to the quest
 * treasure box from QuestItemUtils. The TileItem dispatcher parents and positions whatever it
 * creates.
 */
using UnityEngine;

[System.CLSCompliant(false)]
public class CommonQuestItemUtils
{
	public CommonQuestItemUtils ()
	{
	}

	/// <summary>
	/// Loads the prefab at the Resources path, instantiates it, parents it to the container and
	/// sets its anchored position; the cast expects the asset to be a GameObject.
	/// </summary>
	static GameObject CreateQuestItem(GameObject container, float x, float y, string path) {
		GameObject questItem = (GameObject) GameObject.Instantiate (Resources.Load (path));
		questItem.transform.SetParent (container.transform);
		RectTransform rectTransform = questItem.GetComponent<RectTransform> ();
		rectTransform.anchoredPosition = new Vector2 (x, y);
		return questItem;
	}
	
	public static GameObject CreateQuestTreasureDiamond(GameObject container, float x, float y) {
		return CreateQuestItem(container, x, y, "Prefabs/common/CommonTreasureDiamond");
	}
	
	public static GameObject CreateQuestTreasureMineral(GameObject container, float x, float y) {
		return CreateQuestItem(container, x, y, "Prefabs/common/CommonTreasureMineral");
	}
	
	public static GameObject CreateQuestTreasureWood(GameObject container, float x, float y) {
		return CreateQuestItem(container, x, y, "Prefabs/common/CommonTreasureWood");
	}
	
	public static GameObject CreateQuestTreasureCrystal(GameObject container, float x, float y) {
		return CreateQuestItem(container, x, y, "Prefabs/common/CommonTreasureCrystal");
	}

	/// <summary>
	/// Hands placement to the ImageUtils overload that takes the container and coordinates, unlike
	/// the sprite calls in the dispatcher below.
	/// </summary>
	public static GameObject CreateGuildContribCoin(GameObject container, float x, float y) {
		return ImageUtils.UIImageFromSprite ("common/common_guild_contribution", container, x, y);
	}

	/// <summary>
	/// Dispatches on the tile item kind. The sprite overload used for most kinds receives no
	/// container, so the parenting and positioning after the switch are what place those images;
	/// for prefab kinds they repeat the helper's placement.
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
		case TileItem.Coin: {
			questItem = ImageUtils.UIImageFromSprite("common/common_coin");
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
		// Any kind without a case gets the quest-style treasure box from QuestItemUtils.
		default: {
			questItem = QuestItemUtils.CreateQuestTreasureBox(container, x, y);
			break;
		}
		}

		// SetParent keeps world position by default, so the anchored position is set afterwards.
		questItem.transform.SetParent (container.transform);
		RectTransform rectTransform = questItem.GetComponent<RectTransform> ();
		rectTransform.anchoredPosition = new Vector2 (x, y);
		return questItem;
	}
}
