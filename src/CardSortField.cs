/// <summary>
/// Single-member enum, so Price is both its only and its default value.
/// </summary>
public enum CardSortField
{
	Price
}
