/// <summary>
/// Twenty-one hero quest statuses; names shared with QuestGoStatus carry different numbers, e.g.
/// Arrived is 4 here and 0 there.
/// </summary>
public enum QuestHeroStatus
{
	Ready,
	Started,
	Waiting,
	Timeout,
	Arrived,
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
	Stopped,
	SessionExpired,
	Failed
}
