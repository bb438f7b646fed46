/// <summary>
/// Search table display states: default results, search in progress and search results.
/// </summary>
public enum SearchTableState
{
	ShowingDefaultResults = 0x0,
	ShowingSearchInProgress = 0x1,
	ShowingSearchResults = 0x2,
};
