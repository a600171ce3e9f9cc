/*
 * Shows a friend's row of stars, lighting or greying each sprite from the flag at the same index.
 */
using UnityEngine;
using System.Collections.Generic;

public class FriendListItem : MonoBehaviour
{
	public GameObject m_ProfilePic;
	public GameObject m_Time;
	public List<UISprite> m_StarsList;

	public void ShowStars(bool[] starsCount)
	{
		int index = 0;
		foreach(UISprite star in m_StarsList)
		{
			// Sprites beyond the end of the flag array keep their current sprite.
			if(index < starsCount.Length)
			{
				star.spriteName = starsCount[index] ? "Star" : "star_grey";
			}
			index++;
		}
	}
}
