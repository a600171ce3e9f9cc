/*
 * Holds inspector references for three cards, each with an object and front and back textures,
 * plus a card-pack sprite and a fly sound.
 */
using UnityEngine;

public class CardsAnimation : MonoBehaviour
{
    public GameObject m_Card1;
    public GameObject m_Card2;
    public GameObject m_Card3;

    public UITexture m_Card1Front;
    public UITexture m_Card2Front;
    public UITexture m_Card3Front;

    public UITexture m_Card1Back;
    public UITexture m_Card2Back;
    public UITexture m_Card3Back;

    public UISprite m_CardPack;
    public AudioClip m_CardsFlySound;
}
