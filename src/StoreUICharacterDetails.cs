using UnityEngine;

/// <summary>
/// The store's character detail panel: the shown character, its name and quote, and the select
/// (or buy) button's parts. StoreScene fills it.
/// </summary>
public class StoreUICharacterDetails : MonoBehaviour
{
	public GameObject m_CharacterSprite;
	public UILabel m_CharacterName;
	public UILabel m_Quote;
	public GameObject m_PriceButton;
	public UISprite m_SelectButtonBG;
	public UILabel m_SelectButtonText;
	public UILabel m_SelectButtonPrice;
	public UISprite m_SelectButtonIcon;
	public GameObject m_SelectButtonFB;
	public UILabel m_WarningText;
}
