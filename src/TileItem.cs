/// <summary>
/// Nineteen tile item kinds; NotSet is zero, so an unassigned field reads as NotSet.
/// </summary>
public enum TileItem
{
	NotSet,
	Ticket,
	Stamina,
	CoinBag,
	Card,
	SummonCharm,
	SummonStone,
	Diamond,
	ContinuousWin,
	PileOfDiamond,
	Wood,
	Mineral,
	Crystal,
	GearMaterial,
	DungeonKey,
	DungeonNPC,
	DungeonGear,
	Coin,
	InvisibilityPotion
}
