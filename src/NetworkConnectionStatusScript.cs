/*
 * Polls connection quality and shows a texture for the current JuneNetworkStatus, hiding it at
 * full network. In multiplayer gameplay it judges by how long ago a player position arrived, using
 * the public static timestamp, which this script only resets. Otherwise it maps Photon's ping to a
 * level. CurrentNetworkStatus is static, so the last result stays readable from outside.
 */
using UnityEngine;

public class NetworkConnectionStatusScript : MonoBehaviour {

    public UITexture m_ConnectionSymbol;
    /// <summary>
    /// Indexed by (int)CurrentNetworkStatus, so it needs an entry for each status this script sets.
    /// </summary>
    public Texture[] m_ConnectionLevel;
    /// <summary>
    /// Zero means no position has arrived yet, and the multiplayer check returns early until it is
    /// set.
    /// </summary>
    public static double m_LastPlayerPositionReceivedTimestamp = 0;
    public static JuneNetworkStatus CurrentNetworkStatus = JuneNetworkStatus.June_FullNetwork;

    /// <summary>
    /// Keeps the 30-second disconnect to once per instance.
    /// </summary>
    bool m_DisconnectedFromRace = false;

    void Awake()
    {
    }

    void Start()
    {
        m_LastPlayerPositionReceivedTimestamp = 0;
        if (CurrentNetworkStatus != JuneNetworkStatus.June_FullNetwork)
        {
            UpdateStatus();
        }
        CancelInvoke("UpdateStatus");
        // The first poll comes after 5 seconds, then polls repeat every 0.5 seconds.
        InvokeRepeating("UpdateStatus", 5, 0.5f);
    }

    void UpdateStatus()
    {
        if (!PlayerProfile.IsRegistered)
           return;
        if (GameManager.Instance.m_GameState == GameState.GamePlay)
        {
            if (GameManager.Instance.m_GameMode == GameMode.SinglePlayer)
            {
                CurrentNetworkStatus = JuneNetworkStatus.June_FullNetwork;
                m_ConnectionSymbol.gameObject.SetActive(false);
                return;
            }
            else if (GameManager.Instance.m_GameMode == GameMode.Multiplayer)
            {
                if (m_LastPlayerPositionReceivedTimestamp == 0)
                    return;
                double time = PhotonNetwork.time - m_LastPlayerPositionReceivedTimestamp;

                // Example: with time 31 inside a room, the race is marked disconnected, the
                // timestamp is zeroed so later polls return early, the no-network icon is shown
                // and the networking disconnects.
                if (time >= 30 && !m_DisconnectedFromRace && PhotonNetwork.inRoom)
                {
                    Debug.Log("NetworkConnectionStatusScript Disconnected time:" + time);
                    m_DisconnectedFromRace = true;
                    m_LastPlayerPositionReceivedTimestamp = 0;
                    CurrentNetworkStatus = JuneNetworkStatus.June_NoNetwork;
                    m_ConnectionSymbol.gameObject.SetActive(true);
                    m_ConnectionSymbol.mainTexture = m_ConnectionLevel[(int)CurrentNetworkStatus];
                    JuneNetworking.Disconnect();
                    return;
                }

                // From 3 seconds up, or past 30 after the one-time disconnect, only the icon is
                // shown; below 3 seconds the ping check below decides.
                if (time >= 3)
                {
                    CurrentNetworkStatus = JuneNetworkStatus.June_NoNetwork;
                    m_ConnectionSymbol.gameObject.SetActive(true);
                    m_ConnectionSymbol.mainTexture = m_ConnectionLevel[(int)CurrentNetworkStatus];
                    return;
                }
            }
        }

        // Thresholds run from worst to best: ping 1200 gives level 01, 800 gives 02, 600 gives 03,
        // and 500 or less counts as full network.
        if (PhotonNetwork.connectionState == ConnectionState.Disconnected)
        {
            CurrentNetworkStatus = JuneNetworkStatus.June_NoNetwork;
        }
        else if (PhotonNetwork.GetPing() > 1000)
        {
            CurrentNetworkStatus = JuneNetworkStatus.June_WeakNetworkLevel_01;
        }
        else if (PhotonNetwork.GetPing() > 700)
        {
            CurrentNetworkStatus = JuneNetworkStatus.June_WeakNetworkLevel_02;
        }
        else if (PhotonNetwork.GetPing() > 500)
        {
            CurrentNetworkStatus = JuneNetworkStatus.June_WeakNetworkLevel_03;
        }
        else
        {
            CurrentNetworkStatus = JuneNetworkStatus.June_FullNetwork;
        }

        if (CurrentNetworkStatus != JuneNetworkStatus.June_FullNetwork)
        {
            m_ConnectionSymbol.gameObject.SetActive(true);
            m_ConnectionSymbol.mainTexture = m_ConnectionLevel[(int)CurrentNetworkStatus];
        }
        else
        {
            m_ConnectionSymbol.gameObject.SetActive(false);
        }
    }
}
