// Photon stand-in, through the game's own JuneNetworking / JuneNetworkingManager: connect, lobby, rooms.
using System;
using UnityEngine;
using UnityEngine.Headless;
using Xunit;

public class PhotonTests : GameTest
{
	// What the MainMenu scene holds for networking: the GameManager and JuneNetworking.
	private static void MakeNetworkingObjects()
	{
		GameObject manager = new GameObject("GameManager");
		manager.AddComponent<GameManager>();
		manager.AddComponent<JuneNetworking>();
		Engine.Frame();
	}

	[Fact]
	public void FriendsRaceConnectsCreatesRoomAndLeaves()
	{
		MakeNetworkingObjects();
		GameManager.Instance.m_RaceType = "f";
		int lobbyJoined = 0, created = 0, joined = 0;
		// As NetworkController does once the lobby is joined.
		Action onLobby = () =>
		{
			lobbyJoined++;
			JuneNetworking.SetMyPlayersCustomProperties();
			JuneNetworking.EnterRoom(JuneLobbyState.FriendsRace, null);
		};
		Action onCreated = () => created++;
		Action onJoined = () => joined++;
		JuneNetworkingManager.OnJuneLobbyJoined += onLobby;
		JuneNetworkingManager.OnJuneCreatedRoom += onCreated;
		JuneNetworkingManager.OnJuneJoinedRoom += onJoined;
		try
		{
			JuneNetworkingManager.StartFriendsRace();
			Engine.RunSeconds(2);

			Assert.Equal(1, lobbyJoined);
			Assert.Equal(1, created);
			Assert.Equal(1, joined);
			Assert.True(PhotonNetwork.inRoom);
			Assert.True(PhotonNetwork.isMasterClient);
			Assert.Equal(PeerState.Joined, PhotonNetwork.connectionStateDetailed);
			Assert.False(JuneNetworkingManager.IsProcessingRoomOperation);
			Assert.Equal(JuneNetworkingManager.RoomName, PhotonNetwork.room.name);
			Assert.Equal(0, PhotonNetwork.room.customProperties["O"]);
			Assert.Equal(4, PhotonNetwork.room.maxPlayers);
			Assert.Single(PhotonNetwork.playerList);
			Assert.Equal(0, PhotonNetwork.player.customProperties["sp"]);

			JuneNetworkingManager.LeaveRoom();
			Engine.RunSeconds(2);

			Assert.False(PhotonNetwork.inRoom);
			Assert.Null(PhotonNetwork.room);
			Assert.Equal(PeerState.JoinedLobby, PhotonNetwork.connectionStateDetailed);
			// The lobby joined again after leaving arrives while the manager is leaving: it is not passed on.
			Assert.Equal(1, lobbyJoined);
		}
		finally
		{
			JuneNetworkingManager.OnJuneLobbyJoined -= onLobby;
			JuneNetworkingManager.OnJuneCreatedRoom -= onCreated;
			JuneNetworkingManager.OnJuneJoinedRoom -= onJoined;
		}
	}

	[Fact]
	public void QuickRaceSearchFindsNoOpenRoomOutsideTheLobbyScene()
	{
		MakeNetworkingObjects();
		bool lobby = false;
		Action onLobby = () =>
		{
			lobby = true;
			JuneNetworking.EnterRoom(JuneLobbyState.QuickRace, null);
		};
		JuneNetworkingManager.OnJuneLobbyJoined += onLobby;
		try
		{
			JuneNetworking.ConnectToPhotonRegion(CloudRegionCode.eu);
			Assert.Equal(ConnectionState.Connecting, PhotonNetwork.connectionState);
			Engine.RunSeconds(1);

			// No open room exists, so the random join fails; away from the Lobby scene no room is created.
			Assert.True(lobby);
			Assert.Equal("local:eu", PhotonNetwork.networkingPeer.MasterServerAddress);
			Assert.False(PhotonNetwork.inRoom);
			Assert.True(PhotonNetwork.insideLobby);
			Assert.False(JuneNetworkingManager.IsProcessingRoomOperation);

			JuneNetworking.Disconnect();
			Engine.RunSeconds(1);
			Assert.Equal(ConnectionState.Disconnected, PhotonNetwork.connectionState);
		}
		finally
		{
			JuneNetworkingManager.OnJuneLobbyJoined -= onLobby;
		}
	}
}
