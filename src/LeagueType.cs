/// <summary>
/// League tiers from lowest to highest; the backend names them in lower case.
/// </summary>
public enum LeagueType
{
	Bronze,
	Silver,
	Gold,
	Platinum
}
