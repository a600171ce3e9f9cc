/*
 * Keeps tutorial progress in LocalStorage under fixed keys and exposes it as static properties.
 * State is stored as an int and cast to TutorialState; NextState is simply that value plus one,
 * with no upper bound. IsComplete is true for registered players or once the stored state is at
 * least 5, and setting it writes either Race2Complete or Comic1Shown.
 */
using UnityEngine;

public class Tutorial
{
    public const int TUTORIAL_LEVEL_NUMBER = 9;

	#region Tutorial
	public static bool FirstRaceTutorialShown {
		get {
            return LocalStorage.Instance.GetBoolOrDefault("FirstRaceTutorialShown");
		} 
		set {
			LocalStorage.Instance.SetBool ("FirstRaceTutorialShown", value);
		}
	}

	public static bool IsComplete {
		get {
			return (PlayerProfile.IsRegistered || ((int)State >= 5));
		}
		set {
			if (value) {
				State = TutorialState.Race2Complete;
			} else {
				State = TutorialState.Comic1Shown;
			}
		}
	}

	public static TutorialState State {
		get {
			return (TutorialState)LocalStorage.Instance.GetIntOrDefault("tutorial_state");
		}
		set {
			LocalStorage.Instance.SetInt ("tutorial_state", (int)value);
		}
	}
	
	public static TutorialState NextState {
		get {
			return (TutorialState)((int)State + 1);
		}
	}

	public static int Race1Position {
		get {
			return LocalStorage.Instance.GetIntOrDefault ("r1p");
		}
		set {
			LocalStorage.Instance.SetInt ("r1p", value);
		}
	}

	public static int Race1XP {
		get {
			int xp = LocalStorage.Instance.GetIntOrDefault ("r1xp");
			if (xp != 0)
				return xp;
			// A stored 0 counts as unset, so a saved 0 never reads back: the getter falls back to
			// 70 when TutorialInitCount is positive, else to 10.
			if(PlayerInteractionEvents.TutorialInitCount > 0)
				return 70;
			
			return 10;
			
		}
		set {
			LocalStorage.Instance.SetInt ("r1xp", value);
		}
	}

	public static int Race2Position {
		get {
			return LocalStorage.Instance.GetIntOrDefault ("r2p");
		}
		set {
			LocalStorage.Instance.SetInt ("r2p", value);
		}
	}

	public static int Race2XP {
		get {
			return LocalStorage.Instance.GetIntOrDefault ("r2xp");
		}
		set {
			LocalStorage.Instance.SetInt ("r2xp", value);
		}
	}
    #endregion
}
