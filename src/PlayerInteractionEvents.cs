/// <summary>
/// Counters of what the player did (tutorial steps, purchases, spending), kept in LocalStorage
/// under "pie_{name}" and sent with analytics events.
/// </summary>
public static class PlayerInteractionEvents
{
	/// <summary>
	/// Reads the counter stored under the pie_ prefix, or the storage's default when the key has
	/// never been written.
	/// </summary>
	static int Get(string name)
	{
		return LocalStorage.Instance.GetIntOrDefault("pie_" + name);
	}

	static void Add(string name, int amount)
	{
		// The new value is the current one plus amount, so an amount of 0 leaves the counter
		// unchanged and a negative amount lowers it. For example, with CoinsSpent at 50,
		// IncrementCoinsSpent(20) stores 70.
		LocalStorage.Instance.SetInt("pie_" + name, Get(name) + amount);
	}
	public static int TutorialInitCount { get { return Get("TutorialInitCount"); } }
	public static void IncrementTutorialInitCount() { Add("TutorialInitCount", 1); }

	/// <summary>
	/// The two Quickrace1 counters have only an increment in this class and no getter.
	/// </summary>
	public static void IncrementTutorialQuickrace1InitCount() { Add("TutorialQuickrace1InitCount", 1); }

	public static void IncrementTutorialQuickrace1FinishedCount() { Add("TutorialQuickrace1FinishedCount", 1); }

	/// <summary>
	/// The popup counters come in shown, closed and next-tapped triples. Each is kept under its own
	/// key and raised by one per call.
	/// </summary>
	public static int TutorialControlsPopupShownCount { get { return Get("TutorialControlsPopupShownCount"); } }
	public static void IncrementTutorialControlsPopupShownCount() { Add("TutorialControlsPopupShownCount", 1); }

	public static int TutorialControlsPopupClosedCount { get { return Get("TutorialControlsPopupClosedCount"); } }
	public static void IncrementTutorialControlsPopupClosedCount() { Add("TutorialControlsPopupClosedCount", 1); }

	public static int TutorialControlsPopupNextTappedCount { get { return Get("TutorialControlsPopupNextTappedCount"); } }
	public static void IncrementTutorialControlsPopupNextTappedCount() { Add("TutorialControlsPopupNextTappedCount", 1); }

	public static int TutorialPowersPopupShownCount { get { return Get("TutorialPowersPopupShownCount"); } }
	public static void IncrementTutorialPowersPopupShownCount() { Add("TutorialPowersPopupShownCount", 1); }

	public static int TutorialPowersPopupClosedCount { get { return Get("TutorialPowersPopupClosedCount"); } }
	public static void IncrementTutorialPowersPopupClosedCount() { Add("TutorialPowersPopupClosedCount", 1); }

	public static int TutorialPowersPopupNextTappedCount { get { return Get("TutorialPowersPopupNextTappedCount"); } }
	public static void IncrementTutorialPowersPopupNextTappedCount() { Add("TutorialPowersPopupNextTappedCount", 1); }

	/// <summary>
	/// Pauses and resumes are counted separately, so the difference between them is the number of
	/// pauses not followed by a resume.
	/// </summary>
	public static int TutorialPausedCount { get { return Get("TutorialPausedCount"); } }
	public static void IncrementTutorialPausedCount() { Add("TutorialPausedCount", 1); }

	public static int TutorialResumedCount { get { return Get("TutorialResumedCount"); } }
	public static void IncrementTutorialResumedCount() { Add("TutorialResumedCount", 1); }

	public static int TutorialQuitCount { get { return Get("TutorialQuitCount"); } }
	public static void IncrementTutorialQuitCount() { Add("TutorialQuitCount", 1); }

	public static int DailyBonusCollectedCount { get { return Get("DailyBonusCollectedCount"); } }
	public static void IncrementDailyBonusCollectedCount() { Add("DailyBonusCollectedCount", 1); }

	public static int TotalDollarPurchasesCount { get { return Get("TotalDollarPurchasesCount"); } }
	public static void IncrementTotalDollarPurchasesCount() { Add("TotalDollarPurchasesCount", 1); }

	/// <summary>
	/// CoinsSpent and JadeSpent add the amount given rather than one, so they hold totals, not
	/// counts.
	/// </summary>
	public static int CoinsSpent { get { return Get("CoinsSpent"); } }
	public static void IncrementCoinsSpent(int coins) { Add("CoinsSpent", coins); }

	public static int JadeSpent { get { return Get("JadeSpent"); } }
	public static void IncrementJadeSpent(int jade) { Add("JadeSpent", jade); }

	/// <summary>
	/// Dollars are kept as a float under pie_TotalDollarsSpent through the float storage calls
	/// rather than Add, which works only on ints; the same read-then-add pattern applies.
	/// </summary>
	public static float TotalDollarsSpent { get { return LocalStorage.Instance.GetFloatOrDefault("pie_TotalDollarsSpent"); } }
	public static void IncrementTotalDollarsSpent(float dollars) { LocalStorage.Instance.SetFloat("pie_TotalDollarsSpent", TotalDollarsSpent + dollars); }
}
