/// <summary>
/// What a tap does to a scene object; the star and the circle pick one.
/// </summary>
public enum Action
{
	toWalk,
	toWatch,
	toUse,
	toTake,
	toSpeak,
	toGive,
	toVich
}

/// <summary>
/// The two interfaces: kiddy is the simple one with the circle, oldschool (classic) the one with
/// the star.
/// </summary>
public enum UIInterfaceType
{
	kiddy,
	oldschool,
	classic = oldschool
}

public enum UIEvents
{
	tapBegin,
	tapEnd,
	tap,
	drag,
	rightMouseDown,
	mouseEnter,
	mouseLeave,
	mouseMove
}

/// <summary>
/// Which map the inventory's map button opens for a location.
/// </summary>
public enum MapPart
{
	noneMap,
	oneMap,
	twoMap
}
