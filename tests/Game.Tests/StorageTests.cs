// Storage through the game's own LocalStorage and PlayerProfile: tampering is caught.
using UnityEngine;
using Xunit;

public class StorageTests : GameTest
{
	/// <summary>
	/// Each test starts logged out, with the profile initialized afresh.
	/// </summary>
	public StorageTests()
	{
		NinjumpAPI.Logout();
		PlayerProfile.Initialize();
	}

	/// <summary>
	/// Each character from 33 to 126 moves 47 places on, wrapping within 94, and every other
	/// character is left alone. Applying it twice gives the input back: '!' (33) becomes
	/// 33+(47%94)=80, 'P', and 80 becomes 33+(94%94)=33.
	/// </summary>
	static string Rot47(string s)
	{
		char[] c = s.ToCharArray();
		for (int i = 0; i < c.Length; i++)
			if (c[i] >= 33 && c[i] <= 126)
				c[i] = (char)(33 + (c[i] + 14) % 94);
		return new string(c);
	}

	[Fact]
	public void TamperingWithAnImportantKeyFailsValidation()
	{
		LocalStorage.Instance.SetInt("jades", 7);
		Assert.True(LocalStorage.Instance.ValidateStorage());

		string stored = Rot47(PlayerPrefs.GetString(JSONLocalStorage.PREFS_KEY));
		Assert.Contains("\"jades\":\"7\"", stored);
		// The encoded JSON is edited directly, raising jades from 7 to 7000. PlayerProfile reads
		// the new value, but ValidateStorage then reports false.
		PlayerPrefs.SetString(JSONLocalStorage.PREFS_KEY, Rot47(stored.Replace("\"jades\":\"7\"", "\"jades\":\"7000\"")));

		Assert.Equal(7000, PlayerProfile.Jades);
		Assert.False(LocalStorage.Instance.ValidateStorage());
	}
}
