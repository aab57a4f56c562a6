/// <summary>
/// Ten gear targets: Self, Opponent, then each side paired with each of four races.
/// </summary>
public enum GearApplyParty
{
	Self,
	Opponent,
	SelfHuman,
	SelfElf,
	SelfAngel,
	SelfDevil,
	OpponentHuman,
	OpponentElf,
	OpponentAngel,
	OpponentDevil
}
