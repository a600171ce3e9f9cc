/*
 * Shows a reusable alert with a header, an optional icon, body text and up to two buttons. The tap
 * is reported to one caller-supplied callback: true for the positive button, false for the
 * negative one. Show hides any button whose text is empty and tweens the remaining buttons into
 * place. ShowLoading and HideLoading swap the buttons for a loader while the popup stays open.
 * m_CloseOnTap decides whether a tap closes the popup before the callback runs.
 */
using UnityEngine;
using System;

public class AlertPopupScript : MonoBehaviour
{
    public const string ICON_DISCONNECTED = "DisconnectedIcon";
    public const string ICON_NO_INTERNET = "NoInternetIcon";
    public const string ICON_HOST_LEFT = "Host_left";
    public const string ICON_COIN = "Coin";
    public const string ICON_JADE = "Jade";

    // Popup icon
    public UISprite m_PopupIcon;
    // Header text
    public UILabel m_HeaderText;
    // Body text
    public UILabel m_BodyText;
    // Positive button text
    public UILabel m_PositiveButtonText;
    // Negative button text
    public UILabel m_NegativeButtonText;
    // Positive button
    public GameObject m_PositiveButton;
    // Negative button
    public GameObject m_NegativeButton;
    // Callback to parent for button actions
    Action<bool> m_Callback;
    // Loader
    public GameObject m_Loader;
    // Will close popup on positive/negative button tap
    bool m_CloseOnTap = true;

    void Start()
    {
        UIEventListener.Get(m_PositiveButton).onClick += OnPositiveButtonTap;
        UIEventListener.Get(m_NegativeButton).onClick += OnNegativeButtonTap;
    }

    void OnEnable()
    {
    }

    public void Show(string headerText, string popupIcon, string bodyText, string positiveButtonText, string negativeButtonText, Action<bool> callback)
    {
        this.gameObject.SetActive(true);

        m_Callback = callback;
        // Resets to closing on tap; the seven-argument overload applies its own value after this
        // call returns.
        m_CloseOnTap = true;

        // An empty icon name clears the sprite rather than keeping the previous alert's icon.
        if (!string.IsNullOrEmpty(popupIcon))
        {
            Util.SetHeadIcon(m_PopupIcon, popupIcon, 1f);
        }
        else
        {
            m_PopupIcon.spriteName = string.Empty;
        }

        m_HeaderText.text = headerText;
        m_BodyText.text = bodyText;
        m_PositiveButtonText.text = positiveButtonText;
        m_NegativeButtonText.text = negativeButtonText;

        // A button is shown only when its label is non-empty; for example, passing "OK" and ""
        // gives a single positive button.
        if (!string.IsNullOrEmpty(m_PositiveButtonText.text))
        {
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

        // With one button left, that button's tween plays forward; with both present, each plays
        // in reverse. For "OK" and "", the negative button is inactive, so the positive tween
        // plays forward. The child sprite is reset to the local origin in every branch.
        if (!m_NegativeButton.activeInHierarchy)
        {
            m_PositiveButton.GetComponent<TweenPosition>().PlayForward();
            // For no active cancel button
            m_PositiveButton.GetComponentInChildren<UISprite>().cachedTransform.localPosition = Vector3.zero;
        }
        else if (m_PositiveButton.activeInHierarchy)
        {
            m_PositiveButton.GetComponent<TweenPosition>().PlayReverse();
            // For no active cancel button
            m_PositiveButton.GetComponentInChildren<UISprite>().cachedTransform.localPosition = Vector3.zero;
        }

        if (!m_PositiveButton.activeInHierarchy)
        {
            m_NegativeButton.GetComponent<TweenPosition>().PlayForward();
            // For no active cancel button
            m_NegativeButton.GetComponentInChildren<UISprite>().cachedTransform.localPosition = Vector3.zero;
        }
        else if (m_NegativeButton.activeInHierarchy)
        {
            m_NegativeButton.GetComponent<TweenPosition>().PlayReverse();
            // For no active cancel button
            m_NegativeButton.GetComponentInChildren<UISprite>().cachedTransform.localPosition = Vector3.zero;
        }
    }

    public void Show(string headerText, string popupIcon, string bodyText, string positiveButtonText, string negativeButtonText, Action<bool> callback, bool closeOnTap)
    {
        Show(headerText, popupIcon, bodyText, positiveButtonText, negativeButtonText, callback);
        m_CloseOnTap = closeOnTap;
    }

    /// <summary>
    /// Header, icon and callback are left as they are; only the body text, loader and buttons
    /// change.
    /// </summary>
    public void ShowLoading(string message)
    {
        m_BodyText.text = message;
        m_Loader.SetActive(true);
        m_PositiveButton.SetActive(false);
        m_NegativeButton.SetActive(false);
    }

    /// <summary>
    /// Buttons are switched on or off directly here, without the tween placement that Show applies.
    /// </summary>
    public void HideLoading(string message, bool isPositiveButtonActive, bool isNegativeButtonActive, bool closeOnTap)
    {
        m_BodyText.text = message;
        m_Loader.SetActive(false);
        m_PositiveButton.SetActive(isPositiveButtonActive);
        m_NegativeButton.SetActive(isNegativeButtonActive);
        m_CloseOnTap = closeOnTap;
    }

    /// <summary>
    /// POSITIVE button action
    /// </summary>
    public void OnPositiveButtonTap(GameObject go)
    {
        // Closing comes before the callback, so a callback that Shows this popup again leaves it
        // open.
        if (m_CloseOnTap)
        {
            ClosePopup();
        }

        if (m_Callback != null)
        {
            m_Callback(true);
        }
    }

    /// <summary>
    /// Negative button tap
    /// </summary>
    public void OnNegativeButtonTap(GameObject go)
    {
        // Same order as the positive tap: close first, then report false.
        if (m_CloseOnTap)
        {
            ClosePopup();
        }

        if (m_Callback != null)
        {
            m_Callback(false);
        }
    }

    /// <summary>
    /// Only close the popup, no value passed to the caller
    /// </summary>
    public void ClosePopup()
	{
        // The stored callback is not invoked here and stays in place until the next Show replaces
        // it.
        this.gameObject.SetActive(false);
    }
}
