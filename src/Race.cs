/// <summary>
/// Four races ordered Human, Angel, Elf, Devil, which differs from GearApplyParty's Human, Elf,
/// Angel, Devil order.
/// </summary>
public enum Race
{
	Human,
	Angel,
	Elf,
	Devil
}
