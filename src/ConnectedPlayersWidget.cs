/*
 * Serializable group of references for one opponent slot on the lobby screen: name label,
 * character and particle objects, power sprites, speech bubble, a PicSetter, the PhotonPlayer
 * shown and a podium flag and index.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Contains the info about the opponents in the lobby screen
/// </summary>
[System.Serializable]
public class ConnectedPlayersWidget
{
        public UILabel m_PlayerName;
        public GameObject m_PlayerCharacter;
        public GameObject m_Particles;
        public List<CharacterAppearParticle> m_SpawnParticles;
        public PhotonPlayer sourceObject;
        public GameObject m_MyIndicator;
        public UISprite m_Power_01, m_Power_02, m_Power_03, m_PowerBase;
        public bool m_bPodiumOccupied;
        public LobbySpeechBubble m_SpeechBubble;
        public PicSetter m_fbPic;
        public int m_Index = 0;
}
