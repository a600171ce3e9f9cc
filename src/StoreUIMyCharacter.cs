using UnityEngine;

/// <summary>
/// One character in the store's character carousel (StoreScene.PopulateMyCharacters fills it).
/// </summary>
public class StoreUIMyCharacter : MonoBehaviour
{
	public Character m_Character;
	public GameObject m_CharacterSprite;
	public UISprite m_Selected;
	public GameObject m_NewTag;
	public GameObject m_FreeTag;
}
