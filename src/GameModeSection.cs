/*
 * Screen for choosing single player or multiplayer. Start makes SinglePlayer the default mode,
 * wires the buttons, and routes the PopUp's OK and Cancel to OnOkClicked and OnCancelClicked by
 * method name. Reachability is checked only once in Start. If the network is unreachable then, the
 * multiplayer button switches to its no-wifi sprite in every state, and tapping it shows a message
 * instead of entering the Lobby.
 */
using UnityEngine;

public class GameModeSection : MonoBehaviour 
{
    public GameObject m_SinglePlayerButton;
    public GameObject m_MultiPlayerButton;
    public GameObject m_GameModeSelectionGroup;
    public GameObject m_DoneButton;
    public GameObject m_BackButton;
    public UILabel m_UnlockLabel;
    public HudBarScript m_Hud;

    public PopUp m_PopUpWindow;

    bool m_bNotConnected = false;


    int _MinimumZoneForMultiplayer;


    void Start()
    {
        _MinimumZoneForMultiplayer =3;

        GameManager.Instance.m_GameMode = GameMode.SinglePlayer;

        UIEventListener.Get(m_SinglePlayerButton).onClick += SinglePlayerClicked;
        UIEventListener.Get(m_MultiPlayerButton).onClick += MultiPlayerclicked;
        UIEventListener.Get(m_BackButton).onClick += BackButtonClicked;

        m_PopUpWindow.m_ListenerObject = gameObject;
        // The PopUp calls these methods by name on m_ListenerObject, so renaming them breaks the
        // popup buttons.
        m_PopUpWindow.m_sOkFunctionName = "OnOkClicked";
        m_PopUpWindow.m_sCancelFunctionName = "OnCancelClicked";

        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            m_MultiPlayerButton.GetComponent<UIImageButton>().target.spriteName = "multiplayernowifi";
            m_MultiPlayerButton.GetComponent<UIImageButton>().hoverSprite = "multiplayernowifi";
            m_MultiPlayerButton.GetComponent<UIImageButton>().normalSprite = "multiplayernowifi";
            m_MultiPlayerButton.GetComponent<UIImageButton>().pressedSprite = "multiplayernowifi";
            m_bNotConnected = true;
        }
        else
        {
            // The unlock label stays visible only when the network was unreachable at start.
            m_UnlockLabel.gameObject.SetActive(false);
        }

        m_Hud.Refresh();
    }

    void BackButtonClicked(GameObject go)
    {
        SceneManager.PopScene();
    }

    void SinglePlayerClicked(GameObject go)
    {
        GameManager.Instance.m_GameMode = GameMode.SinglePlayer;
        // Mode and game state are set before the next scene is pushed, so the new scene starts
        // with them already in place.
        GameManager.Instance.ChangeGameState(GameState.Menu);
        SceneManager.PushScene("ZoneSelectionScene");
    }

    void MultiPlayerclicked(GameObject go)
    {
        if(m_bNotConnected)
        {
            m_PopUpWindow.Show("Network not available", PopUpType.MessagePopup, null, null);
            return;
        }

        GameManager.Instance.m_GameMode = GameMode.Multiplayer;
        GameManager.Instance.ChangeGameState(GameState.Menu);
        SceneManager.PushScene("Lobby"); 
    }

    void OnOkClicked()
    {
        m_PopUpWindow.Close();
    }

    void OnCancelClicked()
    {
    }
}
