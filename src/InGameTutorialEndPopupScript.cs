/*
 * Plays the end-of-tutorial popup's entrance animation and returns to the main menu when Next is
 * tapped. The move tween starts 0.2 s after Start. When it finishes it plays the scale tween in
 * the same direction the move ran: forward after a forward move, reverse after a reverse move.
 */
using UnityEngine;

public class InGameTutorialEndPopupScript : MonoBehaviour {
	public GameObject m_NextButton = null;
	public TweenScale m_scaleAnim = null;
	public TweenPosition m_MoveAnimation = null;
	// Use this for initialization
	private void Start () {
		UIEventListener.Get(m_NextButton).onClick += NextButtonOnTap;
		
		m_scaleAnim.method = UITweener.Method.EaseOut;
		
		m_MoveAnimation.AddOnFinished(() => {
			if(m_MoveAnimation.direction == AnimationOrTween.Direction.Forward){
				m_scaleAnim.PlayForward();
			}else{
				m_scaleAnim.PlayReverse();
			}
		});
		
		Invoke("PlayPopupAppearAnimation",0.2f);
	}
	
	private void PlayPopupAppearAnimation(){
		// Cancels any other pending call of this method so the move animation is started only
		// once.
		CancelInvoke("PlayPopupAppearAnimation");
		m_MoveAnimation.PlayForward();
	}
	
	private void NextButtonOnTap(GameObject go){
		GameManager.Instance.ChangeGameState(GameState.Menu);
		SceneManager.PopSceneTo("MainMenu", true);
		
		// Clears both tutorial singletons as the menu is reloaded.
		InGameTutorialMessageHandler.Instance = null;
		HUDManager.Instance = null;
	}
	
	private void StartPracticeRace(){
		GameManager.Instance.m_RaceType = "t";
		GameManager.Instance.m_GameMode = GameMode.SinglePlayer;
		GameManager.Instance.ChangeGameState(GameState.GamePlay);
		// Uses level 8 when the profile has no races yet, and level 9 otherwise.
		GameManager.Instance.ChangeLevel(PlayerProfile.RacesTotal == 0 ? 8 : 9);
	}
}
