/*
 * Drives the in-race heads-up display: the start countdown, the race clock, the rank label, power
 * icons, tap feedback, the pause menu and the disconnect popup. Start schedules the countdown
 * (through a coroutine in single player). StartCountDown records a start time and raises a flag,
 * and Update consumes that flag once and calls StartGame. StartGame then re-enters itself through
 * the counter sprite's tween callback until it reaches "Go" and starts the race and the clock.
 * Other systems push state in through the public methods and through the Messenger events
 * registered in Awake and OnEnable. Pausing, resuming and leaving all go through GameManager:
 * single player freezes Time.timeScale, while multiplayer only blocks the local player's input.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/**
 * HUDManager Class.
 * 
 * Main controller of HUD elements during the game. It mainly handles
 * Modification of Timer text,Updation of Player Rank, Start and End 
 * of game.
 */

public class HUDManager :Photon.MonoBehaviour 
{
	/// <summary>
	/// Set in Awake to the most recently awakened instance, and other scripts reach the HUD through
	/// it.
	/// </summary>
	public static HUDManager Instance;
	
	public UILabel m_TimerUi;
	public UILabel m_PlayerRank;
	public UILabel m_PlayerRankSuperScript;

	public AlertPopupScript m_PopUpWindow;
	
	[HideInInspector]
	public int m_iDistanceTravelled;
	[HideInInspector]
	public int m_iTimeTaken;
	
	public GameObject m_Player;
	public GameObject m_CounterSprite;
	public UILabel m_WaitingText;
	public UILabel m_PauseMessage;
	public UILabel m_PauseHeader;
	public GameObject m_PauseMenu;
	public GameObject m_PauseButton;
	public GameObject m_HomeButton;
	public GameObject m_ResumeButton;
	public SkeletonAnimation m_PauseCharacter;
	public TweenScale m_JumpButtonScaleAnim;
	/// <summary>
	/// True from the moment the jump tween starts forward until its reverse pass ends, so repeated
	/// taps cannot restart the tween halfway through.
	/// </summary>
	private bool m_JumpButtonScalePlaying = false;
	public GameObject m_JumpButtonSingleTapParticle;
	public GameObject m_JumpButtonDoubleTapParticle;
	public GameObject m_TimeFreezeEffect;
	public GameObject m_PowerButtonTapParticle;
	public GameObject m_PowerButtonContainer;
	public TweenScale m_PowerButtonScaleAnim;
	
	public GameObject m_SpeedPower;
	public GameObject m_DoubleSpeedPower;
	public GameObject m_ShurikenPower;
	public GameObject m_DoubleShurikenPower;
	public GameObject m_RocketPower;
	public GameObject m_DoubleRocketPower;
	public GameObject m_ShieldPower;
	public GameObject m_DoubleShieldPower;
	public GameObject m_PortalPower;
	public GameObject m_DoublePortalPower;
	public GameObject m_TimeFreezePower;
	public GameObject m_MegaTrapPower;
	public GameObject m_TrapPower;
	
	/// <summary>
	/// Icon shown for the power currently held, or null when none is held; PowerChanged and
	/// PowerAnimationDone both work on it.
	/// </summary>
	public GameObject m_ActivePowerIcon;
	public GameObject m_LoadingText;
	public UILabel m_ConsoleWindow;
	private Camera m_GUICamera;
	
	private float m_fStartTime;
	private string m_sCurrentTimeString = "00:00";
	
	private int m_iRestSeconds;
	private int m_iRoundedRestSeconds;
	private int m_iDisplaySeconds;
	private int m_iDisplayMinutes;
	private bool m_bStartCountDown;
	private int countDownSeconds = 0;
	
	//For servers timer synchronizationd
	public float m_fPreviousTimeScale;
	public float m_fStartGameInterval;
	/// <summary>
	/// One-shot flag set by StartCountDown and cleared by the next Update, which then begins the
	/// countdown.
	/// </summary>
	private bool m_bCountDownStarted;
	/// <summary>
	/// Start time given to StartCountDown. In single player it is compared with Time.time; in
	/// multiplayer it is compared with PhotonNetwork.time, so callers there must pass a time on
	/// that clock.
	/// </summary>
	private float m_GameStartTime;
	/// <summary>
	/// How late the countdown begins relative to m_GameStartTime, in seconds; in multiplayer it
	/// shortens each countdown step.
	/// </summary>
	private float m_GameStartTimeOffset;

	/// <summary>
	/// Countdown step for StartGame: 2 and 1 show their digit, and 0 shows "Go" and starts the
	/// race. OnEnable resets it to 2, and each StartGame call lowers it by one.
	/// </summary>
	private int m_iCount;
	/// <summary>
	/// While true, Update copies GameTimer's running time into the timer label every frame; it is
	/// set at "Go" and cleared by StopGameTimer.
	/// </summary>
	private bool m_bUpdateTimer = false;

	public GameObject m_GameUI;
	public AudioClip m_CountDownBeep;
	public AudioClip m_GunShot;

	public float m_fConsoleWindowDisplayTime;
	/// <summary>
	/// Time.time of the last console message; Update blanks the console once
	/// m_fConsoleWindowDisplayTime seconds have passed since then.
	/// </summary>
	private float m_fConsoleSaveTime;
	/// <summary>
	/// Cycles from 0 to 3 and picks how many dots follow the waiting text.
	/// </summary>
	private int m_iLoadingCount;

	private PowerUpType m_CurrentPowerType = PowerUpType.None;

	/// <summary>
	/// Set for the tutorial map, where StartGameCounter waits 0.5 s instead of 2 s.
	/// </summary>
	private bool m_bDontWaitOnStart;

	// Fields to be used for In Game Tutorial
	public GameObject m_InGameTutorialMessages;
	public GameObject m_JumpTutorial;
	public GameObject m_PowerTutorial;

	// Field to show ending countdown time
	public UILabel m_RaceEndingCounter;

	//Fields for showing disconnect popup
	public bool DisconnectPopupShown = false;

	//Awake
	private void Awake()
	{
		Instance = this;
		// The spawned player reaches the HUD through this message; PlayerSpawnComplete only stores
		// it in m_Player.
		Messenger.AddListener<GameObject>("PlayerSpawnComplete", PlayerSpawnComplete);
		Messenger.AddListener<string>("UpdateConsoleWindow", UpdateConsoleWindow);
		
		m_GUICamera = NGUITools.FindCameraForLayer(LayerMask.NameToLayer("HUD"));
	}

	void PlayerSpawnComplete(GameObject arg1)
	{
		m_Player = arg1;
	}
	
	//Start is called just after awake
	private void Start()
	{
		// Starts the console display window from scene start, so the console is blanked after
		// m_fConsoleWindowDisplayTime unless a message arrives.
		m_fConsoleSaveTime = Time.time;

		// Event handlers for pause menu buttons
		UIEventListener.Get(m_HomeButton).onClick += HomeButtonClicked;
		UIEventListener.Get(m_ResumeButton).onClick += ResumeButtonClicked;
		UIEventListener.Get(m_PauseButton).onClick += PauseButtonClicked;
		GameManager.SetBackButtonPressedCallback(BackButtonPressed);

		if (GameManager.Instance.m_IsPlayingTutorialMap)
		{
			m_bDontWaitOnStart = true;
		}

		//Set the GameStartTime and Start the counter.
		if (GameManager.Instance.m_GameMode == GameMode.SinglePlayer)
		{
			// Single player has no shared start time, so a local coroutine starts the countdown
			// after a short delay.
			StartCoroutine("StartGameCounter");
			if (GameManager.Instance.m_IsPlayingTutorialMap)
			{
				m_InGameTutorialMessages.SetActive(true);
			}
			else
			{
				m_InGameTutorialMessages.SetActive(false);
			}

			// For tutorial pause button shouldn't be visible till tutorial is completed
			TweenScale tweenScaleAnim = m_CounterSprite.GetComponent<TweenScale>();
			// With ignoreTimeScale off, the counter tween follows Time.timeScale, so the zero time
			// scale set in PauseButtonClicked also freezes the countdown.
			tweenScaleAnim.ignoreTimeScale = false;

			// The pause button stays hidden while the tutorial is incomplete, except on level
			// number 9.
			if (!Tutorial.IsComplete && GameManager.Instance.m_CurrentGamePlayLevelNumber != 9)
			{
				m_PauseButton.SetActive(false);
			}
		}
		else
		{
			m_InGameTutorialMessages.SetActive(false);

			//We should already be connected before starting the race. If user abnormally disconnects, show popup and return to race selection
			if (PhotonNetwork.connectionState == ConnectionState.Disconnected)
			{
				StopLoading();
				CancelInvoke("StartGame");
				ShowDisconnectedPopup("Disconnected from Server!",  "Disconnected");
			}
			else if (null == NetManager.instance || NetManager.instance.CanStartTheGame == false)
			{
				StopLoading();
				CancelInvoke("StartGame");
				JuneNetworkingManager.LeaveRoom();
				ShowDisconnectedPopup("Game ended because all other players were disconnected!", "Game Ended");
			}
		}
		
		// The race clock stays frozen until StartGame reaches "Go".
		m_bUpdateTimer = false;
		
		//start bg music play :
		Invoke("StartBgMusic", 0.5f);
		
		// After every tap (jump or power), there's a tween anim. This event handler assumes that the anim is always like -
		// up first and then back down. This was necessary becaue NGUI like all other tween animation won't tween on cyclical
		// values. That is why we have to do forward and then back animation
		m_PauseCharacter.skeletonDataAsset = null;
		// Each forward pass of the jump tween triggers a reverse pass. Only the end of the reverse
		// pass clears m_JumpButtonScalePlaying, which lets JumpButtonClicked start the tween
		// again.
		m_JumpButtonScaleAnim.AddOnFinished(() =>
		{
			if (m_JumpButtonScaleAnim.direction == AnimationOrTween.Direction.Forward)
			{
				m_JumpButtonScaleAnim.PlayReverse();
			}
			else
			{
				m_JumpButtonScalePlaying = false;
			}
		});

		// Same forward-then-back bounce for the power button, but without a busy flag, so
		// PlayPowerTapAnim can restart it at any moment.
		m_PowerButtonScaleAnim.AddOnFinished(() =>
		{
			if (m_PowerButtonScaleAnim.direction == AnimationOrTween.Direction.Forward)
			{
				m_PowerButtonScaleAnim.PlayReverse();
			}
		});

		// Change the online status in FB
		GameManager.Instance.ChangeOnlineStatus(Application.loadedLevelName);
	}
	
	/// <summary>
	/// Back button handler registered with GameManager in Start.
	/// </summary>
	private void BackButtonPressed ()
	{
		// With the disconnect popup up, back leaves the race and does nothing more.
		if (DisconnectPopupShown)
		{
			DisconnectedPopupCallback(true);
			return;
		}
		
		// For race type "q" or "f", the back button toggles the pause menu based only on whether
		// the menu is visible. Other race types decide by game state, and states other than
		// GamePlay and Pause are ignored.
		if (GameManager.Instance.m_RaceType == "q" || GameManager.Instance.m_RaceType == "f")
		{
			if (m_PauseMenu.activeInHierarchy)
			{
				ResumeButtonClicked (null);
			}
			else
			{
				PauseButtonClicked (null);
			}
		} 
		else if (GameManager.Instance.m_GameState == GameState.GamePlay)
		{
			PauseButtonClicked (null);
		}
		else if (GameManager.Instance.m_GameState == GameState.Pause)
		{
			ResumeButtonClicked (null);
		}
	}

	private void ShowPowerIntro()
	{
	}

	private void PowerIntroCloseButtonOnTap(GameObject go)
	{
	}

	private void ShowGamePlayIntro()
	{
	}

	private void GamePlayIntroCloseButtonOnTap(GameObject go)
	{
	}

	/// <summary>
	/// Cancels the pending timed call first, so an early call does not leave the one queued by
	/// ShowTutorial still waiting.
	/// </summary>
	private void DisableTutorial()
	{
		CancelInvoke("DisableTutorial");
		m_JumpTutorial.SetActive(false);
		m_PowerTutorial.SetActive(false);
	}

	/// <summary>
	/// Waits 2 seconds (0.5 on the tutorial map), then passes the current Time.time to
	/// StartCountDown; Update does the rest on its next frame.
	/// </summary>
	private IEnumerator StartGameCounter()
	{
		if (!m_bDontWaitOnStart)
		{
			yield return new WaitForSeconds (2.0f);
		}
		else
		{
			yield return new WaitForSeconds (0.5f);
		}

		StartCountDown(Time.time);
	}
	
	//On instantiate of object, set the counter to 2 and also the start time.
	private void OnEnable()
	{
		// Each enable restarts the countdown at step 2 and resets the local start time.
		m_iCount = 2; 
		m_fStartTime = Time.time;
		
		Messenger.AddListener<float>("Loading",this.Loading);
	}

	/// <summary>
	/// Maps a power to its HUD icon. In multiplayer, the double or mega variant is used when
	/// NetManager reports the matching special card, so NetManager.instance must exist there. Time
	/// freeze has one icon in both modes, and any other type, including None, yields null.
	/// </summary>
	private GameObject GetPowerIcon(PowerUpType power)
	{
		if (GameManager.Instance.m_GameMode == GameMode.SinglePlayer)
		{
			switch(power)
			{
			case PowerUpType.Egg:
				return m_ShurikenPower;
			case PowerUpType.SuperRun:
				return m_SpeedPower;
			case PowerUpType.HomingRocket:
				return m_RocketPower;
			case PowerUpType.PortalGun:
				return m_PortalPower;
			case PowerUpType.Shield:
				return m_ShieldPower;
			case PowerUpType.TimeFreeze:
				return m_TimeFreezePower;
			case PowerUpType.Trap:
				return m_TrapPower;
			}
		}
		else
		{
			switch(power)
			{
			case PowerUpType.Egg:
				return NetManager.instance.SpecialShuriken ? m_DoubleShurikenPower : m_ShurikenPower;
			case PowerUpType.SuperRun:
				return NetManager.instance.SpecialSuperRun ? m_DoubleSpeedPower : m_SpeedPower;
			case PowerUpType.HomingRocket:
				return NetManager.instance.SpecialRocket ? m_DoubleRocketPower : m_RocketPower;
			case PowerUpType.PortalGun:
				return NetManager.instance.SpecialPortal ? m_DoublePortalPower : m_PortalPower;
			case PowerUpType.Shield:
				return NetManager.instance.SpecialShield ? m_DoubleShieldPower : m_ShieldPower;
			case PowerUpType.TimeFreeze:
				return m_TimeFreezePower;
			case PowerUpType.Trap:
				return NetManager.instance.SpecialPunchBox ? m_MegaTrapPower : m_TrapPower;
			}
		}

		return null;
	}

	public void PowerChanged(PowerUpType type)
	{
		m_CurrentPowerType = type;

		GameObject powerIcon = GetPowerIcon(type);

		// A known power shows its icon, shrinking it once from 1.5 to 0.6 scale over 0.5 s while
		// its position tween plays forward.
		if(powerIcon != null)
		{
			powerIcon.SetActive(true);
			powerIcon.GetComponent<UISprite>().MakePixelPerfect();

			TweenScale tweenScale = powerIcon.GetComponent<TweenScale>();
			tweenScale.style = UITweener.Style.Once;
			Vector3 tweenVector = tweenScale.from;
			tweenVector.x = 1.5f; tweenVector.y = tweenVector.x;
			tweenScale.from = tweenVector;
			tweenVector = tweenScale.to;
			tweenVector.x = 0.6f; tweenVector.y = tweenVector.x;
			tweenScale.to = tweenVector;
			tweenScale.duration = 0.5f;
			tweenScale.Play();
			
			powerIcon.GetComponent<TweenPosition>().Play(true);
			m_ActivePowerIcon = powerIcon;
		}
		else
		{
			// No icon means the power is gone. The active icon is hidden and its tweens are
			// rewound to the same 1.5-to-0.6 settings, undoing any ping-pong set by
			// PowerAnimationDone before the next PowerChanged.
			if (m_ActivePowerIcon != null)
			{
				m_ActivePowerIcon.SetActive(false);
				m_ActivePowerIcon.GetComponent<TweenPosition>().ResetToBeginning();
				m_ActivePowerIcon.GetComponent<UISprite>().MakePixelPerfect();

				TweenScale tweenScale = m_ActivePowerIcon.GetComponent<TweenScale>();
				tweenScale.style = UITweener.Style.Once;
				Vector3 tweenVector = tweenScale.from;
				tweenVector.x = 1.5f; tweenVector.y = tweenVector.x;
				tweenScale.from = tweenVector;
				tweenVector = tweenScale.to;
				tweenVector.x = 0.6f; tweenVector.y = tweenVector.x;
				tweenScale.to = tweenVector;
				tweenScale.duration = 0.5f;

				m_ActivePowerIcon = null;
			}

			// Also hides any other icon still visible. It walks the power types with numeric
			// values 1 through 7 and resolves each one with the current mode's mapping.
			for (int i=1; i<=7; i++)
			{
				GameObject activeIcon = GetPowerIcon((PowerUpType)i);
				if (null != activeIcon && activeIcon.activeInHierarchy)
				{
					activeIcon.GetComponent<TweenPosition>().ResetToBeginning();
					activeIcon.GetComponent<UISprite>().MakePixelPerfect();
					TweenScale tweenScaleShurikenPower = activeIcon.GetComponent<TweenScale>();
					tweenScaleShurikenPower.style = UITweener.Style.Once;
					Vector3 tweenVector = tweenScaleShurikenPower.from;
					tweenVector.x = 1.5f; tweenVector.y = tweenVector.x;
					tweenScaleShurikenPower.from = tweenVector;
					tweenVector = tweenScaleShurikenPower.to;
					tweenVector.x = 0.6f; tweenVector.y = tweenVector.x;
					tweenScaleShurikenPower.to = tweenVector;
					tweenScaleShurikenPower.duration = 0.5f;
					activeIcon.SetActive(false);
				}
			}
		}
	}

	/// <summary>
	/// Turns the settled active icon into a pulse that ping-pongs between 0.6 and 0.65 scale every
	/// 0.2 s, starting from the 0.6 scale where PowerChanged's shrink ends.
	/// </summary>
	private void PowerAnimationDone()
	{
		if (m_ActivePowerIcon != null)
		{
			m_ActivePowerIcon.GetComponent<UISprite>().MakePixelPerfect();
			TweenScale tweenScale = m_ActivePowerIcon.GetComponent<TweenScale>();
			tweenScale.style = UITweener.Style.PingPong;
			Vector3 tweenVector = tweenScale.from;
			tweenVector.x = 0.6f; tweenVector.y = tweenVector.x;
			tweenScale.from = tweenVector;
			tweenVector = tweenScale.to;
			tweenVector.x = 0.65f; tweenVector.y = tweenVector.x;
			tweenScale.to = tweenVector;
			tweenScale.duration = 0.2f;
			tweenScale.Play();
		}
	}

	//Update: Update Timer and update the full screen counter, and Start the game.
	private void Update()
	{
		if (m_bCountDownStarted)
		{
			// Consuming the flag here makes the countdown begin exactly once per StartCountDown
			// call.
			m_bCountDownStarted = false;
		
			if (GameManager.Instance.m_GameMode == GameMode.Multiplayer)
			{
				// Example: if the agreed start time was 1.5 s ago on the Photon clock, the offset
				// is 1.5, and StartGame later shortens each countdown step.
				m_GameStartTimeOffset = (float)(PhotonNetwork.time - m_GameStartTime);

				// A start 10 or more seconds in the past counts as a failed race start. The player
				// leaves the room and sees the disconnect popup, and the countdown never runs.
				if (m_GameStartTimeOffset >= 10)
				{
					print ("Disconnecting because of timeout in race start"+ m_GameStartTimeOffset);
					JuneNetworkingManager.LeaveRoom();
					ShowDisconnectedPopup("Disconnected from Server!", "Disconnected");

					return;
				}
				else
				{
					// The minimap is filled only once the start is accepted.
					Minimap.instance.PopulateMinimap(gameObject);
				}
			}
			else
			{
				m_GameStartTimeOffset = Time.time - m_GameStartTime;
			}
			
			StartGame();
		}

		//if console window shouldn't be shown anymore, just make sure it is hidden...
		if((Time.time - m_fConsoleSaveTime) > m_fConsoleWindowDisplayTime)
		{
			m_ConsoleWindow.text = " ";
		}

		if (m_bUpdateTimer)
		{
			//Update the Time on Timer.
			m_TimerUi.text = GameTimer.instance.GetCurrentTimeString();	
		}
	}
	
	/// <summary>
	/// One step of the start countdown. Update calls it first; each finished tween on the counter
	/// sprite then calls it again by name through callWhenFinished. This continues until the "Go"
	/// step clears that name, so it normally runs three times: 2, 1, Go.
	/// </summary>
	public void StartGame()
	{
		if (GameManager.Instance.m_GameMode == GameMode.Multiplayer)
		{
			//Before start the race, check for race validity once again.
			if (null == NetManager.instance || NetManager.instance.CanStartTheGame == false)
			{
				StopLoading();
				CancelInvoke("StartGame");
				JuneNetworkingManager.LeaveRoom();
				ShowDisconnectedPopup("Game ended because all other players were disconnected!", "Game Ended");

				return;
			}
		}

		m_CounterSprite.SetActive(true);
		UISprite counterSprite = m_CounterSprite.GetComponent<UISprite>();

		TweenScale tweenScale = m_CounterSprite.GetComponent<TweenScale>();
		// The tween's finish message goes to this object, which is where StartGame is looked up by
		// name.
		tweenScale.eventReceiver = gameObject;
		tweenScale.ResetToBeginning();

		// Late multiplayer starts shorten every step's tween. With an offset of 1.5 s, each step
		// lasts (3 − 1.5) / 3 = 0.5 s; at 3 s or more, each lasts 0.2 s. Offsets of 0.2 s or less
		// keep the tween's own duration.
		if ((GameManager.Instance.m_GameMode == GameMode.Multiplayer) && (m_GameStartTimeOffset > 0.2))
		{
			tweenScale.duration = ((m_GameStartTimeOffset >= 3f) ? 0.2f : (3f - m_GameStartTimeOffset) / 3f);
		}

		switch(m_iCount)
		{
		case 2:
		    counterSprite.spriteName = m_iCount.ToString();
			tweenScale.callWhenFinished = "StartGame";
			CameraControl.instance.PlaySoundEffect(m_CountDownBeep);
			break;
		case 1:
			counterSprite.spriteName = m_iCount.ToString();
			tweenScale.callWhenFinished = "StartGame";
			CameraControl.instance.PlaySoundEffect(m_CountDownBeep);
			break;
		// "Go" ends the chain: callWhenFinished is cleared, the race and timer start events go
		// out, the clock starts, and any StartGame still scheduled by Invoke is cancelled.
		case 0:
			counterSprite.spriteName = "Go";
			tweenScale.callWhenFinished = string.Empty;
			CameraControl.instance.PlaySoundEffect(m_GunShot);
			CameraControl.instance.m_RaceStarted = true;
			Messenger.Broadcast<GameObject>("StartRace",gameObject);
			Messenger.Broadcast<GameObject>("StartTimer",gameObject);
			m_bUpdateTimer = true;
			CancelInvoke("StartGame");

			// At this point the race has been started in the game.
			// If the tutorial is complete, call the RaceStart API to consume the used cards and charge for the race
			if (Tutorial.IsComplete)
			{
				ConsumeUsedCardsAndChargeForRace();
			}

			break;
		default :
			break;
		}

		counterSprite.MakePixelPerfect();
		// Starts the scale tween from the sprite's size after MakePixelPerfect, so each new image
		// pops from its natural size.
		tweenScale.from = new Vector3(counterSprite.transform.localScale.x, counterSprite.transform.localScale.y, counterSprite.transform.localScale.z);
		tweenScale.Play(true);

		// Decremented after the switch, so the next tween callback shows the following step.
		m_iCount--;
	}

	private void StartBgMusic()
	{
		CameraControl.instance.StartBgMusic();
	}
	
	private void UpdateCount()
	{
		m_CounterSprite.SetActive(false);
	}

	/// <summary>
	/// Single player restores normal time and returns to the menus. A tutorial quit increments and
	/// logs the quit count and goes straight to the main menu; other races log the current rank (0
	/// without a human player) and land on race selection. Multiplayer goes through
	/// OnExitRaceConfirm, which also leaves the network room.
	/// </summary>
	private void HomeButtonClicked(GameObject go)
	{
		PauseAllSounds(false);
		if (GameManager.Instance.m_GameMode == GameMode.SinglePlayer)
		{
			GameManager.Instance.m_LobbyPlayers.Clear();
			Time.timeScale = GameManager.m_fDefaultTimeScale;
			GameManager.Instance.ChangeGameState(GameState.Menu);

			if (GameManager.Instance.m_IsPlayingTutorialMap && !Tutorial.IsComplete)
			{
				PlayerInteractionEvents.IncrementTutorialQuitCount();
				Dictionary<string, string> properties = new Dictionary<string, string>
				{
					{"Times", PlayerInteractionEvents.TutorialQuitCount.ToString()}
				};
				GameEvents.LogEvent("Tutorial-Pause-Retry", properties, false);
				
				SceneManager.PopSceneTo("MainMenu", true);
				return;
			}
			else
			{
				Dictionary<string, string> properties = new Dictionary<string, string>
				{
					{"Pos", (GameManager.Instance.m_IngameHumanPlayer != null) ? GameManager.Instance.m_IngameHumanPlayer.m_iPlayerCurrentRank.ToString() : "0"}
				};
				GameEvents.LogEvent("InRacePauseHome", properties, false);
				
				SceneManager.PopScenesTill("MainMenu");
				SceneManager.PushScene("RaceSelection", true);
			}
		}
		else
		{
			OnExitRaceConfirm();
		}
	}

	/// <summary>
	/// Undoes PauseButtonClicked: single player restores Time.timeScale and resumes GameManager,
	/// while multiplayer only re-enables the local player's input.
	/// </summary>
	private void ResumeButtonClicked(GameObject go)
	{
		PauseAllSounds(false);
		if (GameManager.Instance.m_GameMode == GameMode.SinglePlayer)
		{
			Time.timeScale = GameManager.m_fDefaultTimeScale;
			GameManager.Instance.ResumeGame();
		}
		else if (GameManager.Instance.m_IngameHumanPlayer != null)
		{
			GameManager.Instance.m_IngameHumanPlayer.m_DisableUserInputs = false;
		}

		m_PauseMenu.SetActive(false);
		// Level number 9 logs the tutorial resume count; every other level logs the player's rank,
		// or 0 without a human player.
		if (GameManager.Instance.m_CurrentGamePlayLevelNumber == 9)
		{
			PlayerInteractionEvents.IncrementTutorialResumedCount();
			Dictionary<string, string> properties = new Dictionary<string, string>
			{
				{"Times", PlayerInteractionEvents.TutorialResumedCount.ToString()}
			};
			GameEvents.LogEvent("Tutorial-Pause-Resume", properties, false);
		}
		else
		{
			Dictionary<string, string> properties = new Dictionary<string, string>
			{
				{"Pos", (GameManager.Instance.m_IngameHumanPlayer != null) ? GameManager.Instance.m_IngameHumanPlayer.m_iPlayerCurrentRank.ToString() : "0"}
			};
			GameEvents.LogEvent("InRacePauseResume", properties, false);
		}
	}

	/// <summary>
	/// Restores normal time, replaces the per-race stats with an empty dictionary and reloads the
	/// current level in GamePlay state.
	/// </summary>
	private void RestartRace()
	{
		Time.timeScale = GameManager.m_fDefaultTimeScale;
		GameManager.Instance.m_GameStats = null;
		GameManager.Instance.m_GameStats = new Dictionary<string, GameStats>();

		GameManager.Instance.ChangeGameState(GameState.GamePlay);
		GameManager.Instance.ChangeLevel(GameManager.Instance.m_CurrentGamePlayLevelNumber);
	}

	/// <summary>
	/// Pauses or resumes all sounds, if any sound is enabled.
	/// </summary>
	private void PauseAllSounds(bool pause)
	{
		// With both sound effects and music off, AudioListener.pause is left untouched in either
		// direction.
		if (!Settings.IsSoundFxOn && !Settings.IsBackgroundMusicOn)
		{
			return;
		}
		
		if (pause)
		{
			AudioListener.pause = true;
		}
		else
		{
			AudioListener.pause = false;
		}
	}

	/// <summary>
	/// Shows the pause menu and pauses audio. Single player freezes the game with a time scale of
	/// 0, but only while in GamePlay state. Multiplayer keeps running and only blocks the local
	/// player's input until ResumeButtonClicked or AlertPopupCallback lifts the block.
	/// </summary>
	public void PauseButtonClicked(GameObject go)
	{
		m_PauseMenu.SetActive(true);
		PauseAllSounds (true);

		if (GameManager.Instance.m_GameMode == GameMode.SinglePlayer)
		{
			// A completed tutorial asks about leaving the match; an unfinished one asks about
			// quitting training and shows the home button again.
			if (Tutorial.IsComplete)
			{
				m_PauseMessage.text = "Are you sure you want to leave the match?";
			}
			else
			{
				m_PauseMessage.text = "Are you sure you want to quit the training?";
				m_PauseHeader.text = "Paused";
				m_HomeButton.SetActive(true);
			}

			if (GameManager.Instance.m_GameState == GameState.GamePlay)
			{
				Time.timeScale = 0;
				GameManager.Instance.PauseGame();
			}
		}
		else
		{
			if (GameManager.Instance.m_IngameHumanPlayer != null)
			{
				GameManager.Instance.m_IngameHumanPlayer.m_DisableUserInputs = true;
			}
		}

		// Replays, from its start, the slide-in of the first TweenPosition found under the pause
		// menu.
		TweenPosition resumeButtonTweenPos = m_PauseMenu.GetComponentInChildren<TweenPosition>();
		resumeButtonTweenPos.ResetToBeginning();
		resumeButtonTweenPos.Play(true);

		// Same rule as the pause button in Start: an unfinished tutorial on any level except 9
		// gets the single-button variant.
		if (!Tutorial.IsComplete && GameManager.Instance.m_CurrentGamePlayLevelNumber != 9)
		{
			ShowSingleButton();
		}

		// Get the current characters info and show the character animation
		if (m_PauseCharacter.skeletonDataAsset == null)
		{
			m_PauseCharacter.skeletonDataAsset = AssetManager.Instance.GetSkeletonDataForFrontCharacter(PlayerProfile.CurrentCharacterAtlas);
			m_PauseCharacter.Reset();
			if (!string.IsNullOrEmpty(PlayerProfile.CurrentCharacterColor))
			{
				PlayerProfile.CurrentCharacter.SetCharacterColor(m_PauseCharacter.skeleton, Util.GetColorByCode(PlayerProfile.CurrentCharacterColor));
			}
			else
			{
				PlayerProfile.CurrentCharacter.SetCharacterColor(m_PauseCharacter.skeleton, Util.GetColorByCode(PlayerProfile.CurrentCharacter.DefaultCharacterColorValue));
			}
			m_PauseCharacter.state.SetAnimation(0,"Front",true);
			// Draws the character in front of renderers with a lower sorting order.
			m_PauseCharacter.renderer.sortingOrder = 10;
		}

		//Tutorial:
		if (GameManager.Instance.m_CurrentGamePlayLevelNumber == 9)
		{
			PlayerInteractionEvents.IncrementTutorialPausedCount();
			Dictionary<string, string> properties = new Dictionary<string, string>
			{
				{"Times", PlayerInteractionEvents.TutorialPausedCount.ToString()}
			};
			GameEvents.LogEvent("Tutorial-Paused", properties, false);
		}
		else
		{
			Dictionary<string, string> properties = new Dictionary<string, string>
			{
				{"Pos", (GameManager.Instance.m_IngameHumanPlayer != null) ? GameManager.Instance.m_IngameHumanPlayer.m_iPlayerCurrentRank.ToString() : "0"}
			};
			GameEvents.LogEvent("InRacePause", properties, false);
		}
	}

	/// <summary>
	/// Turns the pause menu into a one-button notice: the home button is hidden, and the resume
	/// button is relabelled "OK" and moved to x = 0 while keeping its y and z.
	/// </summary>
	private void ShowSingleButton()
	{
		m_HomeButton.SetActive(false);
		m_PauseHeader.text = "Paused";
		m_PauseMessage.text = "The Tutorial will resume now.";
		m_ResumeButton.GetComponentInChildren<UILabel>().text = "OK";
		Vector3 resumeButtonPos = m_ResumeButton.transform.localPosition;
		m_ResumeButton.transform.localPosition = new Vector3(0, resumeButtonPos.y, resumeButtonPos.z);
	}

	#region iOS HomeButton
	void OnApplicationFocus(bool focus)
	{
		// Only in Single Player mode, show the pause menu. In multiplayer lifecycle related messages
		// will come from PhotonNetworkingMessages.cs
		if (!focus && GameManager.Instance.m_GameMode == GameMode.SinglePlayer)
		{
			PauseButtonClicked(gameObject);
		}
	}

	void OnApplicationPause(bool pause)
	{
		// Only in Single Player mode, show the pause menu. In multiplayer lifecycle related messages
		// will come from PhotonNetworkingMessages.cs
		if (pause && GameManager.Instance.m_GameMode == GameMode.SinglePlayer)
		{
			PauseButtonClicked(gameObject);
		}
	}
	#endregion

	/// <summary>
	/// Runs at "Go" in multiplayer. It collects one card id for each special power flag NetManager
	/// reports, in a fixed order, and stores them comma-joined in the human stats; for example, the
	/// rocket and doubler flags give their two ids joined by a single comma. It then reports the
	/// race start with the room name. An unfinished-tutorial race of type "p" only logs a race
	/// start at position 1.
	/// </summary>
	private void ConsumeUsedCardsAndChargeForRace()
	{
		if (GameManager.Instance.m_GameMode == GameMode.Multiplayer && null != NetManager.instance)
		{
			List<string> cards = new List<string>();
			string powerUsed = string.Empty;

			if (NetManager.instance.SpecialPortal)
			{
				cards.Add(CardManager.GetCardByPowerType(PowerUpType.PortalGun).Id);
			}

			if (NetManager.instance.SpecialPunchBox)
			{
				cards.Add(CardManager.GetCardByPowerType(PowerUpType.Trap).Id);
			}

			if (NetManager.instance.SpecialRocket)
			{
				cards.Add(CardManager.GetCardByPowerType(PowerUpType.HomingRocket).Id);
			}
		
			if (NetManager.instance.SpecialShield)
			{
				cards.Add(CardManager.GetCardByPowerType(PowerUpType.Shield).Id);
			}

			if (NetManager.instance.SpecialShuriken)
			{
				cards.Add(CardManager.GetCardByPowerType(PowerUpType.Egg).Id);
			}

			if (NetManager.instance.SpecialSuperRun)
			{
				cards.Add(CardManager.GetCardByPowerType(PowerUpType.SuperRun).Id);
			}

			if (NetManager.instance.Doubler)
			{
				cards.Add(CardManager.GetCardByPowerType(PowerUpType.Doubler).Id);
			}

			if (NetManager.instance.Tripler)
			{
				cards.Add(CardManager.GetCardByPowerType(PowerUpType.Tripler).Id);
			}

			if (NetManager.instance.Fourplay)
			{
				cards.Add(CardManager.GetCardByPowerType(PowerUpType.Fourplay).Id);
			}
			
			GameManager.Instance.m_HumanStats.cards_used_in_race = string.Join(",", cards.ToArray());
			GameManager.Instance.m_LastPlayerRoomName = NetManager.instance.CurrentRoomName;

			Util.Log("[HudManager] Calling RaceStart with room name: " + NetManager.instance.CurrentRoomName);
			NinjumpAPI.RaceStart(GameManager.Instance.m_CurrentGamePlayLevelNumber.ToString(), GameManager.Instance.m_RaceType, NetManager.instance.CurrentRoomName, cards.ToArray(), string.Empty, RaceStartAPICallBack);
			// Marks on GameManager that the race start has been sent.
			GameManager.Instance.m_RaceStartAPICalled = true;
			
			GameEvents.LogRaceInitEvent(GameManager.Instance.m_RaceType, GameManager.Instance.m_HumanStats.starting_pos);
		}
		else if(GameManager.Instance.m_RaceType == "p" && !Tutorial.IsComplete)
		{
			GameEvents.LogRaceInitEvent(GameManager.Instance.m_RaceType, 1);
		}
	}

	/// <summary>
	/// A failed race-start report leaves the room and shows the disconnect popup; success only
	/// logs.
	/// </summary>
	private void RaceStartAPICallBack(bool status)
	{
		Util.Log("[HudManager] RaceStartAPI call back: " + status);
		if (!status)
		{
			JuneNetworkingManager.LeaveRoom();
			ShowDisconnectedPopup("Disconnected from Server!",  "Disconnected");
		}
	}

	public void PlayPowerTapAnim()
	{
		m_PowerButtonTapParticle.particleSystem.Play();
		m_PowerButtonScaleAnim.PlayForward();
	}

	/// <summary>
	/// A jumpCount below 1 plays the single-tap burst, and any higher value plays the double-tap
	/// burst. The scale bounce only starts once the previous bounce has fully returned.
	/// </summary>
	public void JumpButtonClicked(int jumpCount)
	{
		if(!m_JumpButtonScalePlaying)
		{
			m_JumpButtonScalePlaying = true;
			m_JumpButtonScaleAnim.PlayForward();
		}

		if (jumpCount < 1)
		{
			m_JumpButtonSingleTapParticle.particleSystem.Play();
		}
		else
		{
			m_JumpButtonDoubleTapParticle.particleSystem.Play();
		}
	}
	
	private void DestroyTapToStart(GameObject go)
	{
		if (m_PauseButton != null)
			m_PauseButton.collider.enabled = true;
	
		Destroy(m_CounterSprite);
		m_bStartCountDown = true;
	}
	
	public void StartTimer()
	{
		m_bStartCountDown = true;
	}

	/// <summary>
	/// Runs once per race. The first call snapshots GameTimer's player time and freezes the label
	/// on it; later calls, such as from ShowDisconnectedPopup, return at once.
	/// </summary>
	public void StopGameTimer()
	{
		if (!m_bUpdateTimer)
			return;

		m_bUpdateTimer = false;
		GameTimer.instance.TakePlayeTimeSnapShot();
		m_TimerUi.text = GameTimer.instance.GetPlayerTimeString();
	}
	
	/// <summary>
	/// Only the collider is turned off, so the button stays visible but ignores taps.
	/// </summary>
	public void DisablePauseButton()
	{
		m_PauseButton.collider.enabled = false;
	}
	
	//Updates the Player rank and its superscript.
	public void UpdatePlayerRank(int playerRank)
	{
		string superScript= string.Empty;
		switch (playerRank) 
		{
		case 1:
			m_PlayerRankSuperScript.text = "st";
			break;
		case 2:
			m_PlayerRankSuperScript.text = "nd";
			break;
		case 3:
			m_PlayerRankSuperScript.text = "rd";
			break;
		case 4:
			m_PlayerRankSuperScript.text = "th";
			break; 
		}
		m_PlayerRank.text = playerRank.ToString();
	}
	
	/// <summary>
	/// Messenger "Loading" handler that makes the loading text visible if it exists; the progress
	/// value is not read.
	/// </summary>
	void Loading(float progress)
	{
		if (m_LoadingText == null)
			return;
		
		if (m_LoadingText.gameObject.activeInHierarchy == false)
			m_LoadingText.gameObject.SetActive(true);
	}
	
	public void ActivatePodiumUI()
	{
		m_GameUI.SetActive(false);
	}

	/// <summary>
	/// Shows a message and restarts the display window that Update uses to blank it.
	/// </summary>
	public void UpdateConsoleWindow(string messege)
	{
		m_ConsoleWindow.text = messege;
		m_fConsoleSaveTime = Time.time;
	}

	/// <summary>
	/// Only records the time and raises the flag. The countdown itself begins in the next Update,
	/// where the multiplayer offset is measured.
	/// </summary>
	public void StartCountDown(double gameStartTime)
	{
		m_GameStartTime = (float)gameStartTime;
		m_bCountDownStarted = true;
	}

	/// <summary>
	/// Leaves the race locally and on the network. It unfreezes time, destroys the object named
	/// "NetManager" if present, drops any pending "GameInvite" scene attribute, detaches the
	/// parallax camera, marks the race finished and leaves the room through JuneNetworkingManager.
	/// </summary>
	public void  DisconnectFromRace()
	{
		if (Time.timeScale == 0)
			Time.timeScale = 1;
		
		//if the user is coming from home icon we need to destroy the network manager instance
		GameObject manager = GameObject.Find ("NetManager");
		if (manager != null)
		{
			Util.Log("[HudManager] Destroying netmanager");
			Destroy(manager);
		}

		if (SceneManager.SceneAttributes.ContainsKey ("GameInvite"))
		{
			SceneManager.SceneAttributes.Remove ("GameInvite");
		}

		CameraControl.instance.m_ParallaxController.m_mainCamera = null;
		CameraControl.instance.m_RaceFinished = true;
		JuneNetworkingManager.LeaveRoom();
	}

	/// <summary>
	/// Only the two exact messages listed lead to an exit; any other message only restores a frozen
	/// time scale.
	/// </summary>
	private void OnOkClicked(string message)
	{
		if (Time.timeScale == 0)
			Time.timeScale = 1;

		switch(message)
		{
		case "Disconnected from Server!": 
		case "Are you sure you want to exit the game?":
			OnExitRaceConfirm();

			break;
		}
	}

	/// <summary>
	/// Exit path shared by the multiplayer home button, the disconnect popup and the back button.
	/// It disconnects, refreshes the player through the API, switches to Menu state and rebuilds
	/// the scene stack as main menu, then race selection.
	/// </summary>
	private void OnExitRaceConfirm()
	{
		Util.Log("[HudManager] - OnExitRaceConfirm");
		DisconnectFromRace();

		NinjumpAPI.GetPlayer(null);
		GameManager.Instance.ChangeGameState(GameState.Menu);
		SceneManager.PopScenesTill("MainMenu");
		SceneManager.PushScene("RaceSelection", true);
	}

	public void StartLoading()
	{
	}

	/// <summary>
	/// Cancels any pending Invoke of "Loading" on this component.
	/// </summary>
	public void StopLoading()
	{
		CancelInvoke("Loading");
	}

	/// <summary>
	/// Example: a count of 5 shows "Race ending in", a blank line, then "5", with one countdown
	/// beep per call.
	/// </summary>
	public void ShowRaceEndingCount(int count)
	{
		m_RaceEndingCounter.gameObject.active = true;
		m_RaceEndingCounter.text = string.Format("Race ending in\n\n{0}", count);
		CameraControl.instance.PlaySoundEffect(m_CountDownBeep);
	}

	public void PlayTimeFreezeEffect()
	{
		if(null != m_TimeFreezeEffect)
		{
			m_TimeFreezeEffect.particleSystem.Play();
		}
	}
	
	/// <summary>
	/// Animated waiting text. Each call advances m_iLoadingCount by one modulo 4, so three calls
	/// starting from 0 show one, two and three dots, and the fourth wraps back to none.
	/// </summary>
	private void Loading()
	{
		m_iLoadingCount++;
		m_iLoadingCount %= 4;
		if (m_iLoadingCount == 0)
			m_WaitingText.text = "Waiting for other players";
		if (m_iLoadingCount == 1)
			m_WaitingText.text = "Waiting for other players.";
		if (m_iLoadingCount == 2)
			m_WaitingText.text = "Waiting for other players..";
		if (m_iLoadingCount == 3)
			m_WaitingText.text = "Waiting for other players...";
	}
	
	/// <summary>
	/// In single player on level 1, shows the jump and power hints for 10 seconds, after which
	/// DisableTutorial hides them.
	/// </summary>
	private void ShowTutorial()
	{
		// show tutorial on first level for a while
		if (GameManager.Instance.m_GameMode == GameMode.SinglePlayer && GameManager.Instance.m_CurrentLevel.LevelNumber == 1)
		{
			Invoke ("DisableTutorial", 10f);
			m_JumpTutorial.SetActive(true);
			m_PowerTutorial.SetActive(true);
		}
	}

	/// <summary>
	/// Marks the popup as shown and stops the race clock. Only multiplayer actually opens the
	/// popup, whose OK button exits the race through DisconnectedPopupCallback.
	/// </summary>
	public void ShowDisconnectedPopup(string message, string header)
	{
		Util.Log("[HudManager] - ShowDisconnectedPopup");
		DisconnectPopupShown = true;
		StopGameTimer(); // Stop timer if not stopped already

		if (GameManager.Instance.m_GameMode == GameMode.Multiplayer)
		{
			ShowNativePopup("DisconnectedIcon", "Disconnected", message, "OK", string.Empty, DisconnectedPopupCallback);
		}
	}
	
	
	/// <summary>
	/// Re-enables the local player's input if there is a human player.
	/// </summary>
	private void AlertPopupCallback(bool response)
	{
		if (GameManager.Instance.m_IngameHumanPlayer != null)
		{
			GameManager.Instance.m_IngameHumanPlayer.m_DisableUserInputs = false;
		}
	}
	
	private void DisconnectedPopupCallback(bool response)
	{
		OnExitRaceConfirm();
	}

	/// <summary>
	/// Passes its arguments to the alert popup in the order Show expects, with the title before the
	/// icon.
	/// </summary>
	private void ShowNativePopup(string icon, string title, string message, string positiveButtonText, string negativeButtonText, Action<bool> callback)
	{
		m_PopUpWindow.Show(title, icon, message, positiveButtonText, negativeButtonText, callback);
	}
}
