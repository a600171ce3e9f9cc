/// <summary>
/// Powers a racer holds. Race powers are 1 to 7 (in GetPowerIcon's order: code casts 1..7 and
/// random ranges to them); the card powers follow. Sent by number in Photon player properties
/// ("p1".."p3", 0 when none).
/// </summary>
public enum PowerUpType
{
	None = 0,
	Egg = 1,
	SuperRun = 2,
	HomingRocket = 3,
	PortalGun = 4,
	Shield = 5,
	TimeFreeze = 6,
	Trap = 7,
	Coin = 8,
	Doubler = 9,
	Tripler = 10,
	Fourplay = 11,

	/// <summary>
	/// No card used (podium): the same as None, so checks against either agree.
	/// </summary>
	Empty = None
}
