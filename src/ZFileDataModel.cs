/// <summary>
/// Enums for menu filters, new-image flags and image sources; MenuState pins negative values.
/// </summary>
public enum MenuState
{
	COMPLETED = -2,
	MINE = -1,
	ALL = 0
}

public enum NewImageType
{
	NONE,
	NEW,
	NONEW,
}

public enum ImageType
{
	LEVEL,
	EVENT,
	IMPORT,
}
