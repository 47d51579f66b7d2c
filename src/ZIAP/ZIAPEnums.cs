/*
 * Shared enums for the in-app purchase code: store platforms, purchase entry points, error codes
 * and server receipt-check outcomes, with platform values pinned and UNKNOWN set apart at 100.
 */
namespace ZIAP
{
	public enum ZIAPDeployPlatform
	{
		IOS = 0,
		GOOGLE_PLAY = 1,
		FACEBOOK = 2,
		AMAZON = 3,
		UNKNOWN = 100,
	}

	public enum ZIAPEntrance
	{
		BUY,
		RESTORE,
		RESUME,
	}

	public enum ZIAPError
	{
		NONE,
		IAP_NOT_INITIALIZED,
		EXIST_PURCHASE,
		UNITY_ERROR,
		PRODUCT_NOT_AVAIABLE,
		NO_PRODUCTS,
		INVAILD_RECEIPT,
		VERIFY_WAITING,
	}

	public enum ZIAPServerVerifyResult
	{
		VALID,
		INVALID,
		UNKNOWN,
	}
}
