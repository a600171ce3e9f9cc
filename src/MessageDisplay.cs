/*
 * Shows a random string from m_sMesseges on the label at start, then shows a newly picked one
 * every m_MessageChangeInterval seconds.
 */
using UnityEngine;
using System;

public class MessageDisplay : MonoBehaviour {

    public float m_MessageChangeInterval;
    public string[] m_sMesseges;
    public UILabel m_MessageLabel;

    // Use this for initialization
    void Start()
    {
        ChangeMessage();
        InvokeRepeating("ChangeMessage", m_MessageChangeInterval, m_MessageChangeInterval);
    }

    void ChangeMessage()
    {
        System.Random random = new System.Random(DateTime.Now.Millisecond);
        // Next excludes its upper bound, so the index always falls inside the array.
        int index = random.Next(0, m_sMesseges.Length);
        m_MessageLabel.text = m_sMesseges[index];
    }
}
