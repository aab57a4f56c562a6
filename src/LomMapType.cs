/// <summary>
/// Two map kinds, Dungeon and Quest; Dungeon is the zero default.
/// </summary>
public enum LomMapType
{
	Dungeon,
	Quest
}
