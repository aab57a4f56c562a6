/// <summary>
/// Six user property keys; ToString keeps their casing, Stamina capitalized, the rest lower camel.
/// </summary>
public enum UserPropsKey
{
	Stamina,
	coin,
	guildContrib,
	summonCharm,
	summonStone,
	diamond
}
