/*
 * Fetches the hourly reward from NinjumpAPI and shows either a claim view or a countdown, claiming
 * the reward when the button text is anything other than "done". InitHourlyBonus resets the popup
 * to a loading state, and ShowHourlyReward fills it from NinjumpAPI.HourlyReward when the fetch
 * returns. While the countdown shows, Update redraws the timer every frame and switches to the
 * claim view once CanClaim turns true. A successful claim refreshes the coin HUD and restarts the
 * cycle through InitHourlyBonus.
 */
using UnityEngine;

public class HourlyBonusScript : MonoBehaviour {
	public GameObject m_HourlyBonusPopup = null;
	public GameObject m_RewardContent = null;
	public GameObject m_TimerContent = null;
	public GameObject m_DoneButton = null;
	public UILabel m_DoneButtonText = null;
	public UILabel m_RewardText = null;
	public UILabel m_TimerText = null;
	public UILabel m_LoadingText = null;
	public GameObject m_Loader = null;
	public MainMenu m_Target = null;
	public AudioClip m_HasCoinsSound = null;
	public AudioClip m_CollectCoinsSound = null;
	
	/// <summary>
	/// Set only while the countdown view is showing; Update does nothing while it is false.
	/// </summary>
	private bool ShowTimer = false;
	
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		if(ShowTimer){
			if(NinjumpAPI.HourlyReward != null){
				m_TimerText.text =  string.Format("{0}m {1}s",NinjumpAPI.HourlyReward.TimeRemainingToClaim.Minutes,NinjumpAPI.HourlyReward.TimeRemainingToClaim.Seconds);
			}
			// Once the reward becomes claimable, the timer stops and the popup redraws itself as
			// the collect view.
			if(NinjumpAPI.HourlyReward.CanClaim){
				ShowTimer = false;
				ShowHourlyReward();
			}
		}
	}
	
	
	public void InitHourlyBonus(){
		ShowTimer = false;
		m_LoadingText.text = "Loading";
		m_Loader.SetActive(true);
		m_LoadingText.gameObject.SetActive(true);
		m_TimerContent.SetActive(false);
		m_RewardContent.SetActive(false);
		m_DoneButton.SetActive(false);
		
		// Removing before adding keeps a single subscription even though InitHourlyBonus runs
		// again after each successful claim.
		UIEventListener.Get(m_DoneButton).onClick -= DoneButtonOnTap;
		UIEventListener.Get(m_DoneButton).onClick += DoneButtonOnTap;
		
		NinjumpAPI.GetHourlyReward((HourlyReward hourleyReward) =>
		{
			ShowHourlyReward();
		});
	}
	
	private void ShowHourlyReward(){
		// Returns early when the button reference is missing or its object has been destroyed by
		// the time the callback arrives.
		if(null == m_DoneButton || null == m_DoneButton.gameObject){
			return;
		}
		m_DoneButton.SetActive(true);
		if(NinjumpAPI.HourlyReward != null){
			if(NinjumpAPI.HourlyReward.CanClaim){
				m_TimerContent.SetActive(false);
				m_RewardContent.SetActive(true);
				m_RewardText.text = string.Format("YOU WON {0} COINS",NinjumpAPI.HourlyReward.CurrencyValue);
				m_DoneButtonText.text = "COLLECT";
				PlaySound(m_HasCoinsSound);
			}else{
				m_RewardContent.SetActive(false);
				m_TimerContent.SetActive(true);
				ShowTimer = true;
				m_DoneButtonText.text = "DONE";
			}
			m_LoadingText.gameObject.SetActive(false);
			m_Loader.SetActive(false);
		}else{
			// A null reward after the fetch is treated as a failure and reported in the loading
			// label.
			m_LoadingText.text = "Unable to fetch\nHourly bonus";
			m_Loader.SetActive(false);
			m_LoadingText.gameObject.SetActive(true);
		}
		
	}
	
	
	private void ClaimBonus(){
		// Hidden until the claim callback arrives, so it cannot be tapped again while a claim is
		// pending.
		m_DoneButton.SetActive(false);
		
		NinjumpAPI.ClaimHourlyReward((bool status) =>
		{
			m_DoneButton.SetActive(true);
			PlaySound(m_CollectCoinsSound);
			if(status){
				m_Target.RefreshCoinsHud();
				InitHourlyBonus();
				
				PlayerInteractionEvents.IncrementDailyBonusCollectedCount();
				GameEvents.LogEvent("HourlyBonus-Collect",new System.Collections.Generic.Dictionary<string,string>{
					{"Times",PlayerInteractionEvents.DailyBonusCollectedCount.ToString()},
				});
			}else{
				// On a failed claim the button becomes "DONE", so the next tap just closes the
				// popup.
				m_DoneButtonText.text = "DONE";
			}
		});
	}
	
	public void DoneButtonOnTap(GameObject go){
		// Lowercased so that "DONE" set in code matches; any other text, such as "COLLECT",
		// triggers a claim.
		string buttonText = m_DoneButtonText.text.ToLower();
		if(buttonText == "done"){
			m_HourlyBonusPopup.SetActive(false);
		}else{
			ClaimBonus();
			// A null sender means the call did not come from a button tap; in that case the popup
			// is closed right after the claim starts.
			if(null == go){
				m_HourlyBonusPopup.SetActive(false);
			}
		}
	}
	
	private void PlaySound(AudioClip clip){
		m_Target.PlaySound(clip);
	}
}
