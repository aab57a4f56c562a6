/// <summary>
/// Who speaks in a quest Dialog: the player (Me) or the enemy met.
/// </summary>
public enum QuestDialogSpeaker
{
	Me,
	Enemy
}
