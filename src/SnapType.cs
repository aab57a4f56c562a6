/// <summary>
/// Four snap kinds whose names match BattleType members but whose numbers differ.
/// </summary>
public enum SnapType
{
	Arena,
	GuildBattle,
	MineDespoil,
	CommonReplay
}
