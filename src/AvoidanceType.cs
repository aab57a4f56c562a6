/// <summary>
/// Two avoidance kinds, Skill and Attack; Skill is the zero default.
/// </summary>
public enum AvoidanceType
{
	Skill,
	Attack
}
