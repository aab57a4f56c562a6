/// <summary>
/// Nine gear kinds, Weapon through Glove, numbered zero to eight.
/// </summary>
public enum GearType
{
	Weapon,
	Helmet,
	ChestArmor,
	Cuisse,
	Ring,
	Shield,
	Boot,
	Necklace,
	Glove
}
