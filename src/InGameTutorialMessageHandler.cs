/*
 * Runs the scripted in-race tutorial: a message panel with one or two tick marks that works
 * through m_TutorialSteps in order. ShowNextTutorialStep advances to the next step and shows it,
 * unless that step waits for ShowTriggeredTutorial. ShowTriggeredTutorial serves the human
 * player's step and applies AI-only effects for other racers. Completion calls count only for the
 * current type. When all tasks are done, the panel hides after 1 s and the next step follows after
 * its delay. The shoot step slows time and freezes racers until Update sees a power-up press, then
 * resumes them.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class InGameTutorialMessageHandler : MonoBehaviour {
	public GameObject m_Content = null;
	public UILabel m_MessageLabel = null;
	public UISprite m_TickMark_01 = null;
	public UISprite m_TickMark_02 = null;
	
	/// <summary>
	/// Steps play in list order, indexed by m_CurrentTutorialStep; that index starts at -1 so the
	/// first advance lands on 0.
	/// </summary>
	public List<TutorialStep> m_TutorialSteps = new List<TutorialStep>();
	
	/// <summary>
	/// Set in Awake and cleared by the end popup's Next handler.
	/// </summary>
	public static InGameTutorialMessageHandler Instance = null;
	
	/// <summary>
	/// Either 1 or 2, set by ShowMessage from the tutorial type.
	/// </summary>
	private int m_TotalTaskCount = 0;
	private int m_CompltedTaskCount = 0;
	private InGameTutorialType m_CurrentTutorialType = InGameTutorialType.TUTORIAL_TYPE_NONE; 
	private TweenScale m_TickMark_01_ScaleAnim = null;
	private TweenScale m_TickMark_02_ScaleAnim = null;
	private TweenPosition m_ContentMovementTween = null;
	private int m_CurrentTutorialStep = -1;
	private TutorialStep m_CurrentStep;
	
	public bool m_EnablePlayerPowerUpUse = false;
	public bool m_EnableAIPowerUpUse = false;
	
	/// <summary>
	/// Cleared when the player reaches the collect-power step; after that, stop-AI triggers no
	/// longer freeze the ghosts.
	/// </summary>
	private bool m_NeedToStopAI = true;
	private bool m_AIStopped = false;
	/// <summary>
	/// Limits the speed-run boost given to AI racers to a single time.
	/// </summary>
	private int m_SpeedRunAssignedCount = 0;
	
	void Awake(){
		Instance = this;
	}
	
	// Use this for initialization
	void Start () {
		m_ContentMovementTween = m_Content.GetComponent<TweenPosition>();
		m_ContentMovementTween.method = UITweener.Method.EaseIn;
		
		m_TickMark_01_ScaleAnim = m_TickMark_01.GetComponent<TweenScale>();
		m_TickMark_02_ScaleAnim = m_TickMark_02.GetComponent<TweenScale>();
		
		// Each tick pulse plays forward and then back once; finishing the reverse play does not
		// restart it.
		m_TickMark_01_ScaleAnim.AddOnFinished(() => {
			if(m_TickMark_01_ScaleAnim.direction == AnimationOrTween.Direction.Forward){
				m_TickMark_01_ScaleAnim.PlayReverse();
			}
		});
		
		m_TickMark_02_ScaleAnim.AddOnFinished(() => {
			if(m_TickMark_02_ScaleAnim.direction == AnimationOrTween.Direction.Forward){
				m_TickMark_02_ScaleAnim.PlayReverse();
			}
		});
		// The first step begins as soon as the handler starts.
		ShowNextTutorialStep();
	}
	
	// Update is called once per frame
	void Update () {
		// Acts only while the shoot step is active and StopPlayerMovement has enabled power-up
		// use.
		if(m_CurrentTutorialType == InGameTutorialType.TUTORIAL_TYPE_SHOOT && m_EnablePlayerPowerUpUse){
			//Testing Purpose
			if(Input.GetKeyDown(KeyCode.LeftShift) || Input.GetKeyDown(KeyCode.LeftApple) || Input.GetKeyDown(KeyCode.LeftControl) || Input.GetKeyDown(KeyCode.RightShift)){
				m_CurrentTutorialType = InGameTutorialType.TUTORIAL_TYPE_NONE;
				Time.timeScale = GameManager.m_fDefaultTimeScale;
				GameManager.Instance.m_IngameHumanPlayer.PowerUp();
				Invoke("ResumePlayerMovement",1f);
				MarkTaskComplete();
			}else{
				for(int count=0; count<Input.touchCount; ++count)
				{
					if (Input.GetTouch(count).phase == TouchPhase.Began)
					{
						// Counts only touches below the top 20% of the screen and in its left 45%,
						// and not while paused; on a 1000×600 screen a touch at (300, 200) counts
						// and one at (500, 200) does not.
						if(Input.GetTouch(count).position.y < Screen.height*0.8f){
							if (Input.GetTouch(count).position.x < Screen.width*.45f && (GameManager.Instance.m_GameState != GameState.Pause))
							{
								m_CurrentTutorialType = InGameTutorialType.TUTORIAL_TYPE_NONE;
								Time.timeScale = GameManager.m_fDefaultTimeScale;
								GameManager.Instance.m_IngameHumanPlayer.PowerUp();
								Invoke("ResumePlayerMovement",1f);
								MarkTaskComplete();
							}
						}
					}
				}
			}
		}
	}
	
	private void StopPlayerMovement(){
		CancelInvoke("StopPlayerMovement");
		PlayerController player = GameManager.Instance.m_IngameHumanPlayer;
		
		// Retries every 0.2 s until the player is grounded, so racers are frozen only on the
		// ground.
		if(!player.controller.isGrounded){
			Invoke("StopPlayerMovement",0.2f);
			return;
		}
		
		foreach(PlayerController pc in GameManager.Instance.m_InGamePlayers){
			pc.canControl = false;
			pc.CancelRetainSpeed();
			pc.jump.enabled = true;
		}
		
		// Opens the window in which Update accepts the power-up press, and restores normal speed
		// after the 0.4 time scale set by ShowMessage.
		m_EnablePlayerPowerUpUse = true;
		Time.timeScale = GameManager.m_fDefaultTimeScale;
		player.jump.enabled = true;
	}
	
	private void ResumePlayerMovement(){
		CancelInvoke("ResumePlayerMovement");
		foreach(PlayerController pc in GameManager.Instance.m_InGamePlayers){
			pc.canControl = true;
			if(pc.CompareTag("Ghost")){
				// Ghost racers restart at 70% of the human player's initial speed; an initial
				// speed of 10 gives ghosts 7.
				pc.mPlayerMotor.playerInitialSpeed = GameManager.Instance.m_IngameHumanPlayer.mPlayerMotor.playerInitialSpeed * 0.7f;
				pc.movement.runSpeed = GameManager.Instance.m_IngameHumanPlayer.mPlayerMotor.playerInitialSpeed * 0.7f;
				pc.jump.enabled = true;
			}
			pc.AssignGameSpeed(GameManager.Instance.m_IngameHumanPlayer.mPlayerMotor.playerFreezeSpeed);
			pc.GetToGivenSpeed(1f);
		}
		
		m_EnableAIPowerUpUse = true;
	}
	
	public void ShowMessage(string message,InGameTutorialType tutorialType){
		// Each message resets the completed-task count so ticks from the previous step do not
		// carry over.
		m_CompltedTaskCount = 0;
		m_CurrentTutorialType = tutorialType;
		m_MessageLabel.text = message;
		
		m_TickMark_01.gameObject.SetActive(true);
		m_TickMark_02.gameObject.SetActive(true);
		
		m_TickMark_01.spriteName = "TickMarkDisabled";
		m_TickMark_02.spriteName = "TickMarkDisabled";
		
		// These three types need one task, so the second tick is hidden and the first is centred
		// at x = 0; other types use two ticks.
		if(tutorialType == InGameTutorialType.TUTORIAL_TYPE_COLLECT_POWER || tutorialType == InGameTutorialType.TUTORIAL_TYPE_SHOOT || tutorialType == InGameTutorialType.TUTORIAL_TYPE_JUMPER_JUMP){
			m_TotalTaskCount = 1;
			m_TickMark_02.gameObject.SetActive(false);
			//move to center
			Vector3 tickPosition = m_TickMark_01.cachedTransform.localPosition;
			tickPosition.x = 0;
			m_TickMark_01.cachedTransform.localPosition = tickPosition;
		}else{
			m_TotalTaskCount = 2;
			Vector3 tickPosition = m_TickMark_01.cachedTransform.localPosition;
			// Mirrors the second tick about the centre; a second tick at x = 40 puts the first at
			// -40.
			tickPosition.x = (-1f * m_TickMark_02.cachedTransform.localPosition.x);
			m_TickMark_01.cachedTransform.localPosition = tickPosition;
		}
		
		if(tutorialType == InGameTutorialType.TUTORIAL_TYPE_SHOOT){
			PlayerController player = GameManager.Instance.m_IngameHumanPlayer;
			player.jump.enabled = false;
			// Invoke runs on scaled time, so at 0.4 speed the 0.7 s delay lasts about 1.75 real
			// seconds before StopPlayerMovement.
			Time.timeScale = 0.4f;
			Invoke("StopPlayerMovement",0.7f);
		}
		Util.Log("ShowMessage: " + message);
		// Resets the panel to the tween's start position before replaying the slide-in, so each
		// message animates from the beginning.
		m_ContentMovementTween.StopAllCoroutines();
		m_Content.transform.localPosition = m_ContentMovementTween.from;
		m_ContentMovementTween.PlayForward();
	}
	
	private void MarkTaskComplete(){
		m_CompltedTaskCount++;
		if(m_CompltedTaskCount == 1){
			m_TickMark_01.spriteName = "TickMarkEnabled";
			m_TickMark_02.spriteName = "TickMarkDisabled";
			m_TickMark_01_ScaleAnim.PlayForward();
		}else if(m_CompltedTaskCount == 2){
			m_TickMark_01.spriteName = "TickMarkEnabled";
			m_TickMark_02.spriteName = "TickMarkEnabled";
			m_TickMark_02_ScaleAnim.PlayForward();
		}
		
		// Only an exact match schedules anything; further completions push the count past the
		// total and schedule nothing more.
		if(m_CompltedTaskCount == m_TotalTaskCount){
			Invoke("HideTutorialMessage",1f);
			Invoke("ShowNextTutorialStep",m_CurrentStep.m_NextStepDelay);
		}
	}
	
	public void SingleJumpComplete(){
		if(m_CurrentTutorialType == InGameTutorialType.TUTORIAL_TYPE_JUMP){
			MarkTaskComplete();
		}
	}
	
	public void DoubleJumpComplete(){
		if(m_CurrentTutorialType == InGameTutorialType.TUTORIAL_TYPE_DOUBLE_JUMP){
			MarkTaskComplete();
		}
	}
	
	public void PowerCollectionComplete(){
		if(m_CurrentTutorialType == InGameTutorialType.TUTORIAL_TYPE_COLLECT_POWER){
			MarkTaskComplete();
		}
	}
	
	public void JumperJumpComplete(){
		if(m_CurrentTutorialType == InGameTutorialType.TUTORIAL_TYPE_JUMPER_JUMP){
			MarkTaskComplete();
		}
	}
	
	private void HideTutorialMessage(){
		CancelInvoke("HideTutorialMessage");
		m_ContentMovementTween.PlayReverse();
	}
	
	private void ShowNextTutorialStep(){
		CancelInvoke("ShowNextTutorialStep");
		m_CurrentTutorialStep++;
		// Past the last step it returns, and the index keeps growing on later calls.
		if(m_CurrentTutorialStep >= m_TutorialSteps.Count){
			return;
		}
		m_CurrentStep = m_TutorialSteps[m_CurrentTutorialStep];
		// Such a step is shown only when ShowTriggeredTutorial is called with its type.
		if(m_CurrentStep.m_WaitForTrigger){
			return;
		}
		ShowMessage(m_CurrentStep.m_Message,m_CurrentStep.m_TutorialType);
		if(m_CurrentStep.m_TutorialType == InGameTutorialType.TUTORIAL_TYPE_COLLECT_POWER){
			// The power button container appears together with the collect-power step.
			HUDManager.Instance.m_PowerButtonContainer.SetActive(true);
		}
	}
	
	public void ShowTriggeredTutorial(InGameTutorialType tutorialType,PlayerController plController){
		if(plController.CompareTag("Player")){
			// Relies on enum order: human-player triggers at or after the speed-run type are
			// ignored, because those types only affect AI racers.
			if(tutorialType >= InGameTutorialType.TUTORIAL_TYPE_SPEED_RUN){
				return;
			}
			if(tutorialType == InGameTutorialType.TUTORIAL_TYPE_COLLECT_POWER){
				// Reaching this step releases ghosts stopped earlier and stops later stop-AI
				// triggers from freezing them again.
				m_NeedToStopAI = false;
				if(m_AIStopped){
					m_AIStopped = false;
					foreach(PlayerController pc in GameManager.Instance.m_InGamePlayers){
						if(pc.CompareTag("Ghost") && ! pc.canControl){
							pc.canControl = true;
							// playerInitialSpeed is scaled first and runSpeed takes 0.4 of the
							// already-scaled value; 10 becomes 4, with a run speed of 1.6.
							pc.mPlayerMotor.playerInitialSpeed = pc.mPlayerMotor.playerInitialSpeed * 0.4f;
							pc.movement.runSpeed = pc.mPlayerMotor.playerInitialSpeed * 0.4f;
							pc.AssignGameSpeed(pc.mPlayerMotor.playerInitialSpeed);
							pc.GetToGivenSpeed(1f);
						}
					}
				}
			}
			// Moves to the first step with the triggered type; if none matches, the index ends at
			// m_TutorialSteps.Count and m_CurrentStep is left unchanged.
			if(tutorialType != m_CurrentStep.m_TutorialType){
				int count = 0;
				foreach(TutorialStep ts in m_TutorialSteps){
					if(ts.m_TutorialType == tutorialType){
						m_CurrentStep = ts;
						break;
					}
					count++;
				}
				m_CurrentTutorialStep = count;
			}
			
			// Pending hide and next-step calls from the previous step are cancelled so they do not
			// override the triggered message.
			CancelInvoke("ShowNextTutorialStep");
			CancelInvoke("HideTutorialMessage");
			// Clears the flag on the shared step object in the list, so a later
			// ShowNextTutorialStep does not skip it.
			m_CurrentStep.m_WaitForTrigger = false;
			ShowMessage(m_CurrentStep.m_Message,m_CurrentStep.m_TutorialType);
			if(m_CurrentStep.m_TutorialType == InGameTutorialType.TUTORIAL_TYPE_COLLECT_POWER){
				HUDManager.Instance.m_PowerButtonContainer.SetActive(true);
			}
		}else{
			// The first speed-run trigger from any AI racer gives it a SuperRun power and fires it
			// at once; AI power-up use is enabled only around that call.
			if(tutorialType == InGameTutorialType.TUTORIAL_TYPE_SPEED_RUN && m_SpeedRunAssignedCount < 1){
				m_SpeedRunAssignedCount++;
				Power power = new Power();
				power.m_PowerType = PowerUpType.SuperRun;
				plController.AssignNewPower(power);
				
				m_EnableAIPowerUpUse = true;
				plController.PowerUp();
				m_EnableAIPowerUpUse = false;
			}else if(tutorialType == InGameTutorialType.TUTORIAL_TYPE_STOP_AI && m_NeedToStopAI && ! m_AIStopped){
				m_AIStopped = true;
				foreach(PlayerController pc in GameManager.Instance.m_InGamePlayers){
					if(pc.CompareTag("Ghost")){
						pc.canControl = false;
						pc.CancelRetainSpeed();
						pc.jump.enabled = true;
					}
				}
			}
			
			if(tutorialType == InGameTutorialType.TUTORIAL_TYPE_STOP_AI){
				// Any stop-AI trigger from a non-player racer disables that racer's jump, even
				// when the ghosts are already stopped.
				plController.jump.enabled = false;
			}
		}
	}
	
	public void ShowTutorialEndPopup(){
		// The popup is loaded from Resources and parented beside this handler, at its parent's
		// origin with unit scale.
		GameObject endPopupAsset = Resources.Load("Prefabs/InGameTutorialEndPopup") as GameObject;
		GameObject popupInstance = GameObject.Instantiate(endPopupAsset, Vector3.zero, Quaternion.identity) as GameObject;
		popupInstance.transform.parent = gameObject.transform.parent;
		popupInstance.transform.localPosition = Vector3.zero;
		popupInstance.transform.localScale = Vector3.one;
		m_MessageLabel.gameObject.SetActive(false);
		m_TickMark_01.gameObject.SetActive(false);
		m_TickMark_02.gameObject.SetActive(false);
	}
}

/// <summary>
/// Inspector-editable description of one step; steps with m_WaitForTrigger set are skipped in order
/// and shown only through ShowTriggeredTutorial.
/// </summary>
[Serializable]
public class TutorialStep{
	public string name;
	public InGameTutorialType m_TutorialType;
	public string m_Message;
	public float m_NextStepDelay = 0;
	public bool m_WaitForTrigger = false;
}
