/*
 * Shows a two-page tutorial intro popup, a controls page followed by a powers page, and logs an
 * analytics event for each show, close and next tap. Start wires the two buttons and sets the
 * button label. The label is "PLAY TUTORIAL" with the close button hidden until the tutorial is
 * complete, and "NEXT" after that. NextButtonOnTap reads that label text as its state. On the
 * controls page, "NEXT" flips to the powers page and any other text starts the tutorial race.
 */
using UnityEngine;

public class HelpTutorialPopupScript : MonoBehaviour {
	public GameObject m_GameIntroTutorial = null;
	public GameObject m_PowerIntroTutorial = null;
	public GameObject m_CloseButton = null;
	public GameObject m_NextButton = null;
	
	public UILabel m_ButtonText = null;

	void Start(){
		// sendGA screen tracking
		if (GameEvents.ViaScreen != "HomeHelpBtn") {
			GameEvents.ViaScreen = "Tutorial";
		}
		// popup shown count
		PlayerInteractionEvents.IncrementTutorialControlsPopupShownCount();
		GameEvents.LogEvent("Tutorial-Controls-PopUp","Times",PlayerInteractionEvents.TutorialControlsPopupShownCount.ToString());
		
		UIEventListener.Get(m_CloseButton).onClick += CloseButtonOnTap;
		UIEventListener.Get(m_NextButton).onClick += NextButtonOnTap;
		
		m_GameIntroTutorial.SetActive(true);
		m_PowerIntroTutorial.SetActive(false);
		
		if(!Tutorial.IsComplete){
			m_ButtonText.text = "PLAY TUTORIAL";
			// Until the tutorial is complete the player cannot close the popup and has to start
			// the tutorial.
			m_CloseButton.SetActive(false);
		}else{
			m_ButtonText.text = "NEXT";
		}
	}
	
	
	public void CloseButtonOnTap(GameObject go){
		// Which counter is bumped depends on which page is visible when the popup is closed.
		if (m_GameIntroTutorial.activeInHierarchy) {
			PlayerInteractionEvents.IncrementTutorialControlsPopupClosedCount();
			GameEvents.LogEvent("Tutorial-Controls-PopUp-Close","Times",PlayerInteractionEvents.TutorialControlsPopupClosedCount.ToString());
		}
		else {
			PlayerInteractionEvents.IncrementTutorialPowersPopupClosedCount();
			GameEvents.LogEvent("Tutorial-Powers-PopUp-Close","Times",PlayerInteractionEvents.TutorialPowersPopupClosedCount.ToString());
		}
		Destroy(gameObject);
	}
	private void NextButtonOnTap(GameObject go){
		if (m_GameIntroTutorial.activeInHierarchy) {
			PlayerInteractionEvents.IncrementTutorialControlsPopupNextTappedCount();
			GameEvents.LogEvent("Tutorial-Controls-PopUp-Next","Times",PlayerInteractionEvents.TutorialControlsPopupNextTappedCount.ToString());
			// Compares against the exact text set in Start or below, so changing either string
			// literal changes which branch runs.
			if(m_ButtonText.text == "NEXT"){
				m_GameIntroTutorial.SetActive(false);
				m_PowerIntroTutorial.SetActive(true);
				
				PlayerInteractionEvents.IncrementTutorialPowersPopupShownCount();
				GameEvents.LogEvent("Tutorial-Powers-PopUp","Times",PlayerInteractionEvents.TutorialPowersPopupShownCount.ToString());
				// The controls page is now hidden, so the next tap goes to the powers branch
				// further down.
				m_ButtonText.text = "PLAY TUTORIAL";
			}else{
				// Only moves the tutorial forward from NewUser, so a replay never rewinds a later
				// state.
				if(Tutorial.State == TutorialState.NewUser){
					Tutorial.State = TutorialState.Comic1Shown;
				}
				PlayerInteractionEvents.IncrementTutorialInitCount();
				GameEvents.LogEvent("Tutorial-Init","Times",PlayerInteractionEvents.TutorialInitCount.ToString());
				StartSinglePlayerRace();
			}
		}
		else{
			PlayerInteractionEvents.IncrementTutorialPowersPopupNextTappedCount();
			GameEvents.LogEvent("Tutorial-Powers-PopUp-Next","Times",PlayerInteractionEvents.TutorialPowersPopupNextTappedCount.ToString());
			
			PlayerInteractionEvents.IncrementTutorialQuickrace1InitCount();
			StartSinglePlayerRace();
		}
	}
	
	private void StartSinglePlayerRace(){
		// Race type "t" and single-player mode are written to the shared GameManager before the
		// scene change.
		GameManager.Instance.m_RaceType = "t";
		GameManager.Instance.m_GameMode = GameMode.SinglePlayer;
		SceneManager.ChangeScene("LobbyTutorial", false);
	}
}
