/// <summary>
/// Six skill target parties: Self, Opponent, their leaders, and all of each side.
/// </summary>
public enum SkillApplyParty
{
	Self,
	Opponent,
	Leader,
	OpponentLeader,
	SelfAll,
	OpponentAll
}
