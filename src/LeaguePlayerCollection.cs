using System.Collections.Generic;

/// <summary>
/// A league's members in rank order.
/// </summary>
public class LeaguePlayerCollection : List<LeaguePlayer>
{
}
