/// <summary>
/// Seventeen quest go statuses, numbered from Arrived (zero) to Failed (sixteen).
/// </summary>
public enum QuestGoStatus
{
	Arrived,
	StaminaNotEnough,
	Treasure,
	InvalidTreasure,
	Story,
	Enemy,
	Task,
	Mine,
	Blacksmith,
	Mercamp,
	Teleporter,
	DungeonGate,
	BuildingArea,
	MineDespoil,
	Home,
	SessionExpired,
	Failed
}
