/*
 * Shows a lobby message in a bubble for three seconds. When a taunt button triggered the message,
 * it slides that button with its TweenPosition and disables its collider until the bubble hides or
 * a new message replaces it. Only one button is held at a time.
 */
using UnityEngine;

public class LobbySpeechBubble : MonoBehaviour 
{
	public UILabel m_Message;
	
	private GameObject m_SelectedTauntButton = null;

	public void ShowSpeechBubble(string message, GameObject tauntButton = null)
	{
		// A null or empty message leaves the bubble and any raised button unchanged.
		if (string.IsNullOrEmpty(message) == true)
		{
			return;
		}

		m_Message.text = message;

        gameObject.SetActive(true);
		// Restarts the timer, so a second message at 2 seconds keeps the bubble up until 5
		// seconds.
		CancelInvoke("HideSpeechBubble");
		Invoke("HideSpeechBubble", 3.0f);

        // The previous button is restored before the new one is stored.
        if (null != m_SelectedTauntButton)
        {
            m_SelectedTauntButton.GetComponent<BoxCollider>().enabled = true;
            m_SelectedTauntButton.GetComponent<TweenPosition>().PlayReverse();
            m_SelectedTauntButton = null;
        }

		if (null != tauntButton)
		{
			// 保存
			m_SelectedTauntButton = tauntButton;
			// 这里为了传久了TweenPosition中的参数会被刷新 所以每次都重新reset一下
			TweenPosition tp = m_SelectedTauntButton.GetComponent<TweenPosition>();
			Vector3 v = tp.from;
			// Both tween ends get the button's current y, so the slide keeps its height.
			v.y = m_SelectedTauntButton.transform.localPosition.y;
			tp.from = v;

			v = tp.to;
			v.y = m_SelectedTauntButton.transform.localPosition.y;
			tp.to = v;
			
			// 不可以点击 防止重复点同一个taunt button
			tauntButton.GetComponent<BoxCollider>().enabled = false;

			// Play
			tp.PlayForward();
		}
	}
	
	private void HideSpeechBubble()
	{
		CancelInvoke("HideSpeechBubble");
        gameObject.SetActive(false);  

        // 不管怎么样还是回复一下
        if (null != m_SelectedTauntButton)
        {
            m_SelectedTauntButton.GetComponent<BoxCollider>().enabled = true;
            m_SelectedTauntButton.GetComponent<TweenPosition>().PlayReverse();
            m_SelectedTauntButton = null;
        }
	}
}
