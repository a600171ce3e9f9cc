using System;

namespace Schema
{
	public static class LeagueType
	{
		/// <summary>
		/// Rank of a league type ("bronze", "silver"...) from lowest to highest; -1 for an unknown
		/// type.
		/// </summary>
		public static int LeagueIndex(string leagueType)
		{
			global::LeagueType type;
			if(Enum.TryParse<global::LeagueType>(leagueType, true, out type))
			{
				return (int)type;
			}
			return -1;
		}
	}
}
