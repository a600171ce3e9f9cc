/*
 * Inspector references for a daily-reward character entry: its Spine skeleton, button, title,
 * claimed marker and price displays, and its DailyRewardD20Item.
 */
using Spine;

using UnityEngine;

public class DailyRewardItemCharacterScript : MonoBehaviour
{
    public SkeletonAnimation m_SkeletonAnimation;
    public GameObject m_Button;
    public UILabel m_Title;
    public GameObject m_ClaimedText;
    public UISprite m_PriceIcon;
    public UILabel m_Price;
    public GameObject m_ButtonLabel;
    public UILabel m_ButtonPrice;
    public UISprite m_ButtonPriceIcon;

    public DailyRewardD20Item m_RewardItem;
}
