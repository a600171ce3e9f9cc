/*
 * Serializable record for one race participant: Photon player, names, character atlas, colour and
 * name, avatar URL, controller object and an AI flag.
 */
using UnityEngine;

[System.Serializable]
public class PlayerInfo
{
    public PhotonPlayer m_Player;
    public string m_sUserName;
    public string m_sPlayerName;
    public string m_sCharacterAtlas;
    public string m_sCharacterColor;
    public string m_sCharacterName;
    public string m_AvatarURL;
    public GameObject m_PlayerController;
    public bool isAIPlayer;
}
