/// <summary>
/// Main is 0 and Dungeon 1, the reverse of LomMapType's order.
/// </summary>
public enum QuestMode
{
	Main,
	Dungeon
}
