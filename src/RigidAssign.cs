/*
 * When Photon instantiates this object, its NetworkRigidbody is disabled for the owning client and
 * enabled for every other client.
 */
using UnityEngine;

public class RigidAssign : Photon.MonoBehaviour
{
    private void OnPhotonInstantiate(PhotonMessageInfo msg)
    {
        if (photonView.isMine)
        {

            NetworkRigidbody _netRig = GetComponent<NetworkRigidbody>();
            _netRig.enabled = false;
        }
        else
        {
            NetworkRigidbody _netRig = GetComponent<NetworkRigidbody>();
            _netRig.enabled = true;
        }
    }
}
