/// <summary>
/// Three-value enum for how content is paid for, numbered 0 to 2.
/// </summary>
public enum PaidMode
{
	Free,
	OnlyPurchase,
	PurchaseAndWatchVideo
}
