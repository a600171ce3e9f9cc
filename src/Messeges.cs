/// <summary>
/// Definition of all the Messages which can be senes in  a session.
/// </summary>
public static class Messeges
{
	
    /// <summary>
    /// This value matches its constant name in upper case, unlike most neighbours whose values are
    /// PascalCase forms of their names.
    /// </summary>
    public const string RACE_END_RESULTS_RECEIVED = "RACE_END_RESULTS_RECEIVED";
	/// <summary>
	/// Speed message names; REDUCEPLAYERSPEED and INCREASEPLAYERSPEED differ only in the verb, so
	/// check which one a sender and listener each use.
	/// </summary>
	public const string REDUCEPLAYERSPEED 		= "ReducePlayerSpeed";
	public const string INCREASEPLAYERSPEED 	= "IncreasePlayerSpeed";
	public const string ASSIGNGAMESPEED			= "AssignGameSpeed";
	public const string LEVELCOMPLETE			= "LevelComplete";
	public const string UPDATEPLAYERSTATS		= "UpdatePlayerStats";
	public const string GAMESPEEDCHANGED		= "GameSpeedChanged";
	public const string GETTOGIVENSPEED			= "GetToGivenSpeed";
	public const string STOPCAMERA				= "StopCamera";
	public const string ENABLECAMERA			= "EnableCamera";
	/// <summary>
	/// Spawn, race start and ghost registration names; the values are plain strings, so matching
	/// depends on exact spelling and case.
	/// </summary>
	public const string PLAYERSPAWNCOMPLETE		= "PlayerSpawnComplete";
	public const string STOPPLAYER				= "StopPlayer";
	public const string STARTRACE				= "StartRace";
	public const string REGISTERGHOST			= "RegisterGhost";
	public const string UPDATEMINIMAP			= "UpdateMinimap";
	public const string STARTTIMER				= "StartTimer";
	public const string POPULATEDECISIONLIST 	= "PopulateDecisionList";
	/// <summary>
	/// MANAGERINITIATED and GAMEMANAGERINITIALIZED hold different strings, "ManagerInitiated" and
	/// "GameManagerInitialized", so they are separate messages.
	/// </summary>
	public const string MANAGERINITIATED		= "ManagerInitiated";
	public const string GAMEMANAGERINITIALIZED		= "GameManagerInitialized";
	public const string LOADING					= "Loading";
	public const string STARTBGMUSIC			= "StartBgMusic";
	public const string ENERGYREFILLED			= "EnergyRefilled";
	/// <summary>
	/// REFRESH_HUD keeps an upper-case value with an underscore, like RACE_END_RESULTS_RECEIVED,
	/// rather than the PascalCase used around it.
	/// </summary>
	public const string REFRESH_HUD			 	= "REFRESH_HUD";
	public const string REQUEST_ANSWERED		= "RequestAnswered";
	
	//Jumper
	public const string APPLYJUMPERJUMP = "ApplyJumperJump";
	
	//Enemy messages
	public const string APPLYENEMYREACTION = "ApplyEnemyReaction";
	
	//Power up messages
	public const string ASSIGNNEWPOWER 			= "AssignNewPower";
	/// <summary>
	/// Power-up message names; POWERUP and JUMP are short, general strings, so take care that no
	/// other message reuses the same text.
	/// </summary>
	public const string POWERUP					= "PowerUp";
	public const string JUMP					= "Jump";
	public const string POWERCHANGED			= "PowerChanged";
	public const string UPDATEPLATFORMLIST		= "UpdatePlatformList";
	/// <summary>
	/// The value is "UpdateConsoleWindow" though the identifier reads UPDTAECONSOLEWINDOW, so
	/// search for both spellings when tracing it.
	/// </summary>
	public const string UPDTAECONSOLEWINDOW		= "UpdateConsoleWindow";
	public const string REGISTERWINNINGPOINT	= "RegisterWinningPoint";
	
	//Trap messages
	public const string NEUTRALIZE 				= "Neutralize";
	/// <summary>
	/// Trap effect names, grouped with NEUTRALIZE above.
	/// </summary>
	public const string TIMESLOWEFFECT			= "TimeSlowEffect";
	
	/// <summary>
	/// Purchase outcome and product list names, in the same PascalCase style as the gameplay
	/// messages.
	/// </summary>
	public const string PURCHASESUCCESSFUL = "PurchaseSuccessful";
	public const string PURCHASEFAILED = "PurchaseFailed";
	public const string RECEIVEDLISTOFPRODUCTS = "ReceivedListOfProducts";
	
	/// <summary>
	/// From here most values are full sentences rather than PascalCase names, so they read as text
	/// to show, and editing them changes wording rather than a message name.
	/// </summary>
	public const string CONNECTING_MESSAGE = "Connecting to Google Play...";
	public const string VERIFYING_PURCHASE_MESSAGE = "Verifying Purchase...";
	public const string RESTORING_PURCHASE_MESSAGE = "Restoring Purchase...";
	public const string PURCHASE_FAILED_HEADER = "Purchase Cancelled";
	public const string PURCHASE_FAILED_MESSAGE = "There was an error completing your transaction. You have not been charged. Please try again later.";
	public const string INAPP_PURCHASE_FAILED_MESSAGE = "Unable to complete purchase at this time. Please try again.";
	
	/// <summary>
	/// ADDDECISIONPOINT returns to the message name style amid the display texts.
	/// </summary>
	public const string ADDDECISIONPOINT = "AddDecisionPoint"; 
	
	public const string SESSION_INVALID = "Please check your internet connection and try again later.";
	public const string DISCONECTEDFROMSERVER 	= "Disconnected from Server!";
	public const string ALL_OTHER_PLAYERS_DISCONNECTED = "Game ended because all other players were disconnected!";
	/// <summary>
	/// The 15 seconds is literal text; nothing in this class ties it to a number, so it must be
	/// edited by hand to match any idle limit.
	/// </summary>
	public const string DID_NOT_MOVE_15_SECONDS = "You did not move for 15 seconds!";
	public const string APPSUSPENDED 			= "Disconnected because app got suspended!";
	public const string EXITGAME 				= "Are you sure you want to exit the game?";
	public const string NOTCONNECTED			= "Network not available";
    public const string LOWENERGYMESSAGE        = "You ran out of energy. Refill to continue.";
	public const string NO_INTERNET				= "You are not connected to the internet!";
	public const string NOT_ENOUGH_COINS_TO_RACE = "You don't have enough coins to race!. Go get more?";
	public const string GAME_CLOSED 				= "Host left the game.";
    public const string NEW_VERSION_TITLE        = "Update is available!";
    public const string NEW_VERSION_MESSAGE        = "Good news! A new version of the game is available, you must update to continue playing.";

	
	//PLAYER ERROR MESSEGES
	public const string GENERIC_ERROR_MESSAGE = "Some problem has occurred. Please try again later.";
    /// <summary>
    /// Header text that pairs with a message body, unlike the single-sentence entries around it.
    /// </summary>
    public const string GENERIC_NETWORK_ERROR_HEADER = "No Connection";
	public const string CRED_INFO = "To login from another device please enter these details";
    public const string CRED_ENTER = "Enter your login details";
    public const string UNAME_ENTER = "What would you like to be called?";
	/// <summary>
	/// The minimum of 3 in UNAME_SHORT and PWD_SHORT is text only; this class enforces no length,
	/// so keep it matching any length check that shows it.
	/// </summary>
	public const string UNAME_SHORT = "User name can not be less than 3 characters";
    public const string EMAIL_PWD_EMPTY = "Email and password can not be empty.";
	public const string EMAIL_INVALID = "Please enter a valid email address.";
	public const string PWD_SHORT = "Password can not be less than 3 characters";
	public const string PROFILE_UPDT = "Updating player details.";
	public const string UNAME_PWD_EMPTY = "Username and password can not be empty";
	public const string LOGIN_WAIT = "Checking login details.";
	/// <summary>
	/// UNAME_FORGOT_PWD, UNAME_FOUND_PWD_SENDING, UNAME_FOUND_PWD_SENT and PWD_NOT_SENT read as the
	/// prompt, progress, success and failure texts of one password recovery flow.
	/// </summary>
	public const string UNAME_FORGOT_PWD = "Enter valid username. Password will be sent to registered email address";
	public const string UNAME_FOUND_PWD_SENDING = "Sending password to registered email address.";
	public const string REG_FAILS = "Could not register, Please try again.";
	public const string REG_ERR = "Oops! Something went wrong. Please try again.";
	public const string CRED_INVALID = "Invalid username or password.";
	public const string UNAME_FOUND_PWD_SENT = "Password has been sent to registered email address.";
	public const string PWD_NOT_SENT = "Could not send the password. Verify username and try again.";
	public const string LOGOUT_VERIFY = "Are you sure you want to logout?";
	/// <summary>
	/// Two different waiting texts: one for players joining and one for the host to start.
	/// </summary>
	public const string WAITING_FOR_PLAYERS = "Waiting for players to join...";
	public const string WAITING_FOR_HOST_TO_START = "Waiting for host to start...";
	/// <summary>
	/// POWERHIT sits among the display texts but holds a PascalCase name like the message names at
	/// the top.
	/// </summary>
	public const string POWERHIT = "PowerHit";
    
}
