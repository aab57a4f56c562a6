/// <summary>
/// Twelve gear effect kinds, numbered by declaration order from HP (zero) to SkillEffect (eleven).
/// </summary>
public enum GearEffectType
{
	HP,
	ATK,
	Defence,
	AmountSummonCharm,
	AmountCoin,
	AmountArenaTicket,
	AmountArenaMight,
	StaminaLimit,
	AntiRevival,
	RaceHp,
	RaceAtk,
	SkillEffect
}
