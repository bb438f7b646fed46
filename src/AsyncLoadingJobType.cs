/// <summary>
/// Lists loading job kinds numbered from zero; NumTypes comes last and equals the count of the real
/// jobs before it.
/// </summary>
public enum AsyncLoadingJobType
{
	CreateForLogin = 0,
	InitializeForLogin,
	LucyLogin,
    InitializeAnalytics,
    LucyStartPlayerRequest,
    InitItemTxCache,
    InitializeIAPManager,
	CreateRemaining,
	XMLReader,
	InitializeRemaining,
	XMLDataAssetBundle,
	DumpXMLDataAssetBundle,
	MainDataAssetBundle,
	NumTypes,
}
