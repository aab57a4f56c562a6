/// <summary>
/// Nine skill kinds; HP, ATK and Defence share values 0–2 with GearEffectType.
/// </summary>
public enum SkillType
{
	HP,
	ATK,
	Defence,
	Skip,
	Revival,
	SkillEffect,
	Seckill,
	Avoidance,
	DoubleHit
}
