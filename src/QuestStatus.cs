/// <summary>
/// Four quest statuses, Home, Guild, Quest and MineShipping; Home is zero.
/// </summary>
public enum QuestStatus
{
	Home,
	Guild,
	Quest,
	MineShipping
}
