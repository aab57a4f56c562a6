/// <summary>
/// Nine music track identifiers; MAIN_BG is zero and the default.
/// </summary>
public enum MusicEnum
{
	MAIN_BG,
	QuestBattle,
	ArenaBattle,
	LOADING,
	BIRD5,
	DUNGEON_BG,
	DUNGEON_BATTLE,
	MERCAMP_BG,
	GUILD_BATTLE
}
