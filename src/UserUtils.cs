using System;

public class UserUtils
{
	/// <summary>
	/// Adds qty of an item named as a TileItem ("Coin", "Ticket", ...) to the session's properties
	/// or storeroom, the way the server has already added it.
	/// </summary>
	public static void updateLocalUser(string itemType, int qty)
	{
		UserProperties userProperties = GameUserSession.Instance.userProperties;
		UserStoreroom userStoreroom = GameUserSession.Instance.userStoreroom;
		switch ((TileItem)Enum.Parse(typeof(TileItem), itemType))
		{
			case TileItem.Coin:
				userProperties.coin += qty;
				break;
			case TileItem.Diamond:
				userProperties.diamond += qty;
				break;
			case TileItem.SummonCharm:
				userProperties.summonCharm += qty;
				break;
			case TileItem.SummonStone:
				userProperties.summonStone += qty;
				break;
			case TileItem.Ticket:
				userStoreroom.ticket += qty;
				break;
			case TileItem.Stamina:
				userStoreroom.stamina += qty;
				break;
			case TileItem.ContinuousWin:
				userStoreroom.continuousWin += qty;
				break;
			case TileItem.GearMaterial:
				userStoreroom.gearMaterial += qty;
				break;
			case TileItem.DungeonKey:
				userStoreroom.dungeonKey += qty;
				break;
			case TileItem.InvisibilityPotion:
				userStoreroom.invisibilityPotion += qty;
				break;
		}
	}
}
