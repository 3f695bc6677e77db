/*
 * Store result codes numbered 0 to 5 with S_OK as 0, plus ids for three store methods.
 */
namespace ValneZo.Store.Metro
{
	public enum HResult
	{
		S_OK = 0,
		E_INVALIDARG = 1,
		E_CANCELLED = 2,
		E_FAIL = 3,
		E_OUTOFMEMORY = 4,
		ERROR_ALREADY_EXISTS = 5
	}

	public enum MethodName
	{
		RequestAppPurchaseAsync_GetResult = 0,
		RequestProductPurchaseAsync_GetResult = 1,
		LoadListingInformationAsync_GetResult = 2
	}
}
