using GameHub;

/// <summary>
/// The sign-in hubs. Each asks the server which player owns its signed-in id.
/// </summary>
public static class GameHubManager
{
	private static IGameHub m_Facebook;
	private static IGameHub m_GooglePlay;
	private static IGameHub m_GameCenter;

	/// <summary>
	/// Set once the player chose to keep the account a Google Play login mismatched.
	/// </summary>
	public static bool IgnoreGameCenter;

	public static IGameHub Facebook
	{
		get
		{
			if (m_Facebook == null)
				m_Facebook = new FacebookGameHub(NinjumpAPI.GetPlayerByFacebookId, () => NinjumpAPI.Player != null ? NinjumpAPI.Player.FacebookId : string.Empty);
			return m_Facebook;
		}
	}

	public static IGameHub GooglePlay
	{
		get
		{
			if (m_GooglePlay == null)
				m_GooglePlay = new GooglePlayGameHub(NinjumpAPI.GetPlayerByGooglePlayId, () => PlayerProfile.GooglePlayId);
			return m_GooglePlay;
		}
	}

	public static IGameHub GameCenter
	{
		get
		{
			if (m_GameCenter == null)
				m_GameCenter = new JuneGameCenter(NinjumpAPI.GetPlayerByGameCenterId, () => PlayerProfile.GameCenterId);
			return m_GameCenter;
		}
	}

	public static bool IsUsernamePresentInKeyChain
	{
		get { return !string.IsNullOrEmpty(JuneKeyChain.GetStringFromKeyChain("username")); }
	}

	public static void SetGameCenterValuesInKeyChain(string id, string alias)
	{
		JuneKeyChain.SetStringInKeyChain("game_center_id", id);
		JuneKeyChain.SetStringInKeyChain("game_center_alias", alias);
	}
}
