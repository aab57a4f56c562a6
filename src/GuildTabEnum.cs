/// <summary>
/// Nine guild tab identifiers, Info through War, with Info as zero.
/// </summary>
public enum GuildTabEnum
{
	Info,
	Members,
	Warehouse,
	Bid,
	Poll,
	QuitGuild,
	GuildList,
	GuildApply,
	War
}
