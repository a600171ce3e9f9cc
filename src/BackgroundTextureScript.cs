/*
 * Shows a loading group with two rotating texts: a randomly chosen gameplay tip and a cycling
 * bottom status line. Start fills both text arrays. ShowLoading sets both texts at once, then
 * repeats each change at its own interval through InvokeRepeating. A non-empty
 * m_ImportantBottomMessage replaces the cycling bottom text.
 */
using UnityEngine;
using System;

public class BackgroundTextureScript : MonoBehaviour
{
    public GameObject m_LoadingGroup;

    public float m_MessageChangeInterval;
    public float m_BottomMessageChangeInterval;

    string[] m_sMesseges;
    string[] m_sBottomMesseges;

    public UILabel m_LoadingMessage;
    public UILabel m_BottomMessage;

    int m_BottomTipIndex;

    public string m_ImportantBottomMessage;

    void Start()
    {
        m_sMesseges = new string[] { "Hit by a portal? You'll be sent back to where it was unleashed.",
            "Shoot a Shuriken at the right time to slow down the enemy.",
            "Speed Runs at the right places let you make super long jumps.",
            "Release a rocket at the right time to latch on to the opponent.",
            "Release portals from as far away as possible for maximum effect.",
            "Hear a spinning sound nearby? That's the sound of an approaching portal. Beware.",
            "Catch up to your opponents with Speed Run when you fall behind.",
            "A shield will only protect you from one hit. Use it wisely.",
            "Be devious! Place punchboxes at the right places to stay ahead of the pack!",
            "Speed Runs have no effect during a Time Freeze!",
            "You won't get a new kind of powerup until you use the one you have!",
            "Most races have multiple paths to complete them. Try them all.",
            "Equip cards before the race to boost your collected powers.",
        };

        m_sBottomMesseges = new string[] { "Building village..",
                                        "Placing pickups..",
                                        "Decorating buildings..",
                                        "Calling all Ninjas..",
                                        "Recalculating gravity.."};

        m_BottomTipIndex = 0;
    }

    public void ShowLoading()
    {
        m_LoadingGroup.SetActive(true);
        ChangeMessage();
        ChangeBottomMessage();
        InvokeRepeating("ChangeMessage", m_MessageChangeInterval, m_MessageChangeInterval);
        InvokeRepeating("ChangeBottomMessage", m_BottomMessageChangeInterval, m_BottomMessageChangeInterval);
    }

    void ChangeMessage()
    {
        // Returns early if called before Start has filled the array.
        if (m_sMesseges == null || m_sMesseges.Length == 0)
            return;

        // A new generator is seeded from the current millisecond (0 to 999) on every call, so the
        // same tip can appear twice in a row.
        System.Random MyRandom = new System.Random(DateTime.Now.Millisecond);
        int Temp = MyRandom.Next(0, m_sMesseges.Length);

        m_LoadingMessage.text = m_sMesseges[Temp];
    }

    void ChangeBottomMessage()
    {
        if (m_sBottomMesseges == null || m_sBottomMesseges.Length == 0)
            return;

        // The index advances before it is used, so the first line shown is the second entry; with
        // five entries the order is 1, 2, 3, 4, 0, 1 and so on.
        m_BottomTipIndex++;
        if (m_BottomTipIndex >= m_sBottomMesseges.Length)
            m_BottomTipIndex = 0;

        // The index keeps advancing while the important message is shown, so cycling resumes from
        // a later entry once it is cleared.
        if (string.IsNullOrEmpty(m_ImportantBottomMessage))
        {
            m_BottomMessage.text = m_sBottomMesseges[m_BottomTipIndex];
        }
        else
        {
            m_BottomMessage.text = m_ImportantBottomMessage;
        }

    }

}
