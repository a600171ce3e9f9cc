// The NGUI alert popup through the game's own script.
using UnityEngine;
using UnityEngine.Headless;
using Xunit;

public class NguiPopupTests : GameTest
{
	/// <summary>
	/// The popup is built in code on a bare GameObject rather than loaded from a scene, so one
	/// engine frame runs before Show.
	/// </summary>
	[Fact]
	public void AlertPopupShowsItsTextsAndAnswersTheTappedButton()
	{
		AlertPopupScript popup = new GameObject("Alert").AddComponent<AlertPopupScript>();
		Engine.Frame();
		bool? answer = null;
		popup.Show("NO COINS", null, "You need more coins.", "BUY", "LATER", (bool positive) => answer = positive);
		Assert.Equal("NO COINS", popup.m_HeaderText.text);
		Assert.Equal("You need more coins.", popup.m_BodyText.text);

		// The tap is routed by object path to the popup's negative button; it must report false to
		// the callback and hide the popup.
		Run("tap Alert/m_NegativeButton");
		Assert.False(answer);
		Assert.False(popup.gameObject.activeSelf);
	}
}
