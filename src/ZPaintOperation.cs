/// <summary>
/// Three-value enum for the active paint operation, numbered 0 to 2.
/// </summary>
public enum ZPaintOperation
{
	NONE,
	PALETEE,
	BOOSTER
}
