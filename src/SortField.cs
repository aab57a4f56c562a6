/// <summary>
/// Three sort fields; Price is zero here, as in CardSortField.
/// </summary>
public enum SortField
{
	Price,
	PartyContain,
	EvoFilter
}
