/// <summary>
/// Three item categories, Common, Guild and Card, numbered zero through two.
/// </summary>
public enum GameItemType
{
	Common,
	Guild,
	Card
}
