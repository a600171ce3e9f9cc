using UnityEngine;

/// <summary>
/// Daily reward cell.
/// </summary>
public class DailyRewardItemPrefab : MonoBehaviour {
	
	/// <summary>
	/// A common class used by 3 different prefab item class
	/// For Characters, Pets and Powerup rewards items
	/// </summary>
	
	public UILabel m_Day;
	public UISprite m_RewardIcon;
	public GameObject m_Selected;
	public GameObject m_Equipped;
	public GameObject m_Button;
	
	//reward item
	public DailyRewardItem m_RewardItem;
	string RewardType;
		
	void Start()
	{	
		UIEventListener.Get(m_Button).onClick += ButtonOnTap;
	}
	
	public void SetSelected()
	{
		m_Selected.SetActive(true);
	}
	
	public void SetEquipped()
	{	
		m_Equipped.SetActive(true);
	}
	
	void ButtonOnTap(GameObject go)
	{
	}
}
