/// <summary>
/// Sharing the game and rating it in the store.
/// </summary>
public static class ShareManager
{
	const string SHARE_SUBJECT = "Race me!";
	const string SHARE_TEXT = "Come race against me, ninja! My username is {0}.";

	static string ShareText
	{
		get { return string.Format(SHARE_TEXT, PlayerProfile.Username); }
	}

	/// <summary>
	/// Opens the store's rating page; the player is not asked again.
	/// </summary>
	public static void ShowRateUs()
	{
		Settings.IsRated = true;
		NativeShare.OpenStoreRatingPage();
	}

	public static void ShareViaFB()
	{
		NativeShare.Share("facebook", SHARE_SUBJECT, ShareText);
	}

	public static void ShareViaTwitter()
	{
		NativeShare.Share("twitter", SHARE_SUBJECT, ShareText);
	}

	public static void ShareViaSMS()
	{
		NativeShare.Share("sms", SHARE_SUBJECT, ShareText);
	}

	public static void ShareViaEmail()
	{
		NativeShare.Share("email", SHARE_SUBJECT, ShareText);
	}
}
