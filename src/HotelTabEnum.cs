/// <summary>
/// Six hotel tab identifiers; GuildRanking is zero and Shop is five.
/// </summary>
public enum HotelTabEnum
{
	GuildRanking,
	HeroRanking,
	AloneHeroRanking,
	SearchHero,
	CardMarket,
	Shop
}
