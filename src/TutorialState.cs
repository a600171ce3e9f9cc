/// <summary>
/// Steps of the first-run tutorial, stored by number ("tutorial_state"). Values are consecutive
/// (Tutorial.NextState adds one) and the tutorial counts as complete from Race2Complete (5) on.
/// </summary>
public enum TutorialState
{
	NewUser = 0,
	Comic1Shown = 1,
	Comic2Shown = 2,
	InteractiveComplete = 3,
	Race1Complete = 4,
	Race2Complete = 5,
	TutotrialComplete = 6
}
