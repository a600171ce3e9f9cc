using System;

namespace GameHub {
/// <summary>
/// Base of the sign-in hubs (Facebook, Google Play, Game Center). A hub signs in through its
/// platform, then asks the server which player owns the signed-in id and sets State from the
/// answer: Success (this player), Found (a player, none registered here), Mismatch (another
/// player), Unlinked (nobody, a player is registered here), NewUser (nobody, nobody here).
/// </summary>
public abstract class IGameHub {
		private Action<string, Action<Player>> _fetchPlayer;
		private Func<string> _fetchId;

		/// <summary>(success, error) once a login and the server look-up are done.</summary>
		public event Action<bool, string> OnLogin;

		public GameHubState State { get; protected set; }

		/// <summary>The server's player that owns the signed-in id, or null.</summary>
		public Player AssociatedPlayer { get; private set; }

		protected IGameHub (Action<string, Action<Player>> fetchPlayer, Func<string> fetchId){
				_fetchPlayer = fetchPlayer;
				_fetchId = fetchId;
				State = GameHubState.LoggedOut;
		}

		public abstract GameHubType Type { get; }
		public abstract string Id { get; }
		public abstract string Alias { get; }
		public abstract bool IsLoggedIn { get; }
		public virtual bool IsLoginViewPresent {
				get { return false; }
		}

		/// <summary>Signed in with the id stored for this player.</summary>
		public bool IsLinked {
				get { return IsLoggedIn && !string.IsNullOrEmpty(Id) && Id == _fetchId(); }
		}

		protected abstract void Login (Action<bool, string> callback);

		public void Login (Action<GameHubState> callback)
		{
				State = GameHubState.LoggingIn;
				Login ((bool success, string error) => {
						if (!success) {
								if (State == GameHubState.LoggingIn) {
										State = GameHubState.Failed;
								}
								Done (false, error, callback);
								return;
						}
						_fetchPlayer (Id, (Player player) => {
								AssociatedPlayer = player;
								if (player == null) {
										State = PlayerProfile.IsRegistered ? GameHubState.Unlinked : GameHubState.NewUser;
								} else if (!PlayerProfile.IsRegistered) {
										State = GameHubState.Found;
								} else if (player.Username == PlayerProfile.Username) {
										UpdateState (GameHubState.Success);
								} else {
										State = GameHubState.Mismatch;
										PlayerProfile.MismatchName = player.Username;
										if (Type == GameHubType.Facebook) {
												PlayerProfile.IsFacebookMismatchAvailable = true;
										} else {
												PlayerProfile.IsGameCenterMismatchAvailable = true;
										}
								}
								Done (true, error, callback);
						});
				});
		}

		private void Done (bool success, string error, Action<GameHubState> callback)
		{
				Util.Log ("[GameHub] - " + ToString ());
				if (OnLogin != null) {
						OnLogin (success, error);
				}
				if (callback != null) {
						callback (State);
				}
		}

		public void UpdateState (GameHubState state)
		{
				State = state;
				if (state == GameHubState.Success) {
						PersistDataLocally ();
				}
		}

		public virtual void Logout ()
		{
				State = GameHubState.LoggedOut;
				AssociatedPlayer = null;
		}

		/// <summary>Keeps the linked id on the device once the server accepted it.</summary>
		public virtual void PersistDataLocally ()
		{
		}

		public virtual void ShowLoginView ()
		{
		}

		public virtual void UnlockAchievement (string achievementId)
		{
		}

		public virtual void UpdateAchievement (string achievementId, float progress)
		{
		}

		public virtual void ShowAchievementsView ()
		{
		}

		public override string ToString ()
		{
				return Type + " State:" + State + " LoggedIn:" + IsLoggedIn + " Id:" + Id + " Alias:" + Alias;
		}
}
}
