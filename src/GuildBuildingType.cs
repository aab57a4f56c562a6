/// <summary>
/// Guild building kinds; NotSet is zero, so an unassigned field reads as NotSet.
/// </summary>
public enum GuildBuildingType
{
	NotSet,
	AlchemyWorkshop,
	BlessingPond,
	Guardhouse,
	HonorHall,
	MageGuild,
	Marketplace,
	MysticPond,
	ResourceWorkshop
}
