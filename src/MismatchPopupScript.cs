/*
 * Drives a two-button popup that compares the local player's profile with an online player's data
 * and reports the player's choice through a callback. Show fills the icon, texts and both player
 * widgets. It hides any button whose text is empty and tweens a lone remaining button to the
 * centre. ShowLoading and HideLoading swap the buttons for a loader while work runs. A tap on
 * either button passes true or false to the stored callback, then closes the popup and m_Parent
 * unless HideLoading turned m_CloseOnTap off.
 */
using UnityEngine;
using System;

public class MismatchPopupScript : MonoBehaviour {
	/// <summary>
	/// Icon sprite names that Show compares against popupIcon to label the platform the online data
	/// came from.
	/// </summary>
	public const string ICON_GC = "gc_icon";
	public const string ICON_GP = "gp_icon";
	public const string ICON_FB = "fb_icon";

    public UISprite m_PopupIcon;
    public UILabel m_HeaderText;
    public UILabel m_BodyText;
    public UILabel m_PositiveButtonText;
    public UILabel m_NegativeButtonText;
    public GameObject m_PositiveButton;
    public GameObject m_NegativeButton;
    public GameObject m_Loader;

	public PlayerInfoWidget m_CurrentPlayer;
	public FBPlayerInfoWidget m_OnlinePlayer;
	public UILabel m_OnlineId;

	public GameObject m_Parent;

    Action<bool> m_Callback;
    /// <summary>
    /// Each Show resets this to true; HideLoading can set it false so that a tap fires the callback
    /// but leaves the popup open.
    /// </summary>
    bool m_CloseOnTap = true;

    private void Start()
    {
        UIEventListener.Get(m_PositiveButton).onClick += OnPositiveButtonTap;
        UIEventListener.Get(m_NegativeButton).onClick += OnNegativeButtonTap;
    }

    private void OnEnable()
    {
    }

    public void Show(string headerText, string popupIcon, string bodyText, PlayerInfoWidgetData playerData, string positiveButtonText, string negativeButtonText, Action<bool> callback)
    {
        gameObject.SetActive(true);
        m_Callback = callback;
        m_CloseOnTap = true;

        // Header Icon
        if(!String.IsNullOrEmpty(popupIcon))
        {
            Util.SetHeadIcon(m_PopupIcon, popupIcon, .7f);
        }
        else
        {
            // A null or empty icon blanks the sprite instead of calling Util.SetHeadIcon.
            m_PopupIcon.spriteName = string.Empty;
        }
        // Header Text
        m_HeaderText.text = headerText;
        // Body Text
        m_BodyText.text = bodyText;
        // Button Text
        m_PositiveButtonText.text = positiveButtonText;
        m_NegativeButtonText.text = negativeButtonText;

		// Populates the Current Player Info
		Debug.Log ("[MismatchPopupScript] - Populating Current Player: "+PlayerProfile.PlayerName);
		// The left widget always reads the current profile through Refresh, and only the right one
		// uses playerData. playerData must be non-null because its name is read for the log before
		// Populate.
		m_CurrentPlayer.Refresh ();
		// Populate the Online Player Info
		Debug.Log ("[MismatchPopupScript] - Populating Online Player: "+playerData.playerName);
		m_OnlinePlayer.Populate (playerData);
		// Populates the Platform this data was synced from
		if(popupIcon == ICON_FB)
		{
			// Any other icon value leaves m_OnlineId with whatever text it already held.
			m_OnlineId.text = "Facebook";
		}
		else if(popupIcon == ICON_GC)
		{
			m_OnlineId.text = "Gamecenter";
		}
		else if(popupIcon == ICON_GP)
		{
			m_OnlineId.text = "Googleplay";
		}

        // Toggling UI
        if (!string.IsNullOrEmpty(m_PositiveButtonText.text))
        {
            // Visibility follows the label text just assigned, so passing null or "" as a button's
            // text hides that button.
            m_PositiveButton.SetActive(true);
        }
        else
        {
            m_PositiveButton.GetComponent<TweenPosition>().PlayReverse();
            m_PositiveButton.SetActive(false);
        }

        if (!string.IsNullOrEmpty(m_NegativeButtonText.text))
        {
            m_NegativeButton.SetActive(true);
        }
        else
        {
            m_NegativeButton.GetComponent<TweenPosition>().PlayReverse();
            m_NegativeButton.SetActive(false);
        }

        // Moving button to center if there is only 1 button
        if (!m_NegativeButton.activeInHierarchy) // Only one button
        {
            // Example: with positive "OK" and negative "", only the positive button is left, so it
            // plays forward to the centred spot. With both buttons active, each plays in reverse.
            // The child sprite's local offset is reset to zero either way.
            m_PositiveButton.GetComponent<TweenPosition>().PlayForward();
            // Reset to default UI placement
            m_PositiveButton.GetComponentInChildren<UISprite>().cachedTransform.localPosition = Vector3.zero;
        }
        else if (m_PositiveButton.activeInHierarchy)
        {
            m_PositiveButton.GetComponent<TweenPosition>().PlayReverse();
            // Reset to default UI placement
            m_PositiveButton.GetComponentInChildren<UISprite>().cachedTransform.localPosition = Vector3.zero;
        }

        if (!m_PositiveButton.activeInHierarchy) // Only one button
        {
            m_NegativeButton.GetComponent<TweenPosition>().PlayForward();
            // Reset to default UI placement
            m_NegativeButton.GetComponentInChildren<UISprite>().cachedTransform.localPosition = Vector3.zero;
        } 
        else if(m_NegativeButton.activeInHierarchy)
        {
            m_NegativeButton.GetComponent<TweenPosition>().PlayReverse();
            // Reset to default UI placement
            m_NegativeButton.GetComponentInChildren<UISprite>().cachedTransform.localPosition = Vector3.zero;
        } 

    }

    /// <summary>
    /// Leaves m_Callback and m_CloseOnTap untouched; pair it with HideLoading to bring the buttons
    /// back.
    /// </summary>
    public void ShowLoading(string message)
    {
        m_BodyText.text = message;
        m_Loader.SetActive(true);
        m_PositiveButton.SetActive(false);
        m_NegativeButton.SetActive(false);
    }

    /// <summary>
    /// Unlike Show, button visibility comes from the flags and not from the label text, and no
    /// tweens are replayed.
    /// </summary>
    public void HideLoading(string message, bool isPositiveButtonActive, bool isNegativeButtonActive, bool closeOnTap)
    {
        m_BodyText.text = message;
        m_Loader.SetActive(false);
        m_PositiveButton.SetActive(isPositiveButtonActive);
        m_NegativeButton.SetActive(isNegativeButtonActive);

        m_CloseOnTap = closeOnTap;
    }

    private void OnPositiveButtonTap(GameObject go)
    {
        if (m_Callback != null)
        {
            // The callback runs before ClosePopup, so it still runs while the popup is active.
            m_Callback.Invoke(true);
        }
        if (m_CloseOnTap)
        {
            ClosePopup();
        }
    }

    private void OnNegativeButtonTap(GameObject go)
    {
        if (m_Callback != null)
        {
            m_Callback.Invoke(false);
        }
        if (m_CloseOnTap)
        {
            ClosePopup();
        }
    }

    public void ClosePopup()
    {
        gameObject.SetActive(false);
        // m_Parent is optional; when it is set, it is hidden too.
        if (null != m_Parent)
        {
            m_Parent.SetActive(false);
        }
    }
}
