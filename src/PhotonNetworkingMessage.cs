/// <summary>
/// Various reasons to send PhotonNetworkingMessage callbacks.
/// </summary>
public enum PhotonNetworkingMessage
{
    
    /// <summary>
    /// Member order fixes each value, starting at 0 here; inserting a name shifts every later
    /// value.
    /// </summary>
    OnConnectedToPhoton,
    OnLeftRoom,
    OnMasterClientSwitched,
    OnPhotonCreateRoomFailed,
    OnPhotonJoinRoomFailed,
    OnCreatedRoom,
    OnJoinedLobby,
    OnLeftLobby,
    OnDisconnectedFromPhoton,
    OnConnectionFail,
    OnFailedToConnectToPhoton,
    OnReceivedRoomListUpdate,
    OnJoinedRoom,
    OnPhotonPlayerConnected,
    OnPhotonPlayerDisconnected,
    OnPhotonRandomJoinFailed,
    OnConnectedToMaster,
    /// <summary>
    /// Shares its name with the method declared by IPunObservable.
    /// </summary>
    OnPhotonSerializeView,
    OnPhotonInstantiate,
    OnPhotonMaxCccuReached,
    OnPhotonCustomRoomPropertiesChanged,
    OnPhotonPlayerPropertiesChanged,
    OnUpdatedFriendList,
    OnCustomAuthenticationFailed,
    /// <summary>
    /// Last member, so its value is 24.
    /// </summary>
    OnWebRpcResponse
}
