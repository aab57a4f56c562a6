/// <summary>
/// Nine battle kinds; Arena is zero, so an unassigned field reads as Arena.
/// </summary>
public enum BattleType
{
	Arena,
	Quest,
	Task,
	Mine,
	Story,
	Dungeon,
	GuildBattle,
	MineDespoil,
	CommonReplay
}
