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
