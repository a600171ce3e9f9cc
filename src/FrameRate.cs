using UnityEngine;

public class FrameRate : MonoBehaviour 
{
	public UILabel m_FrameRateLabel;
	public float m_refreshTime = 0.5f;
	
	private int   m_frameCounter = 0;
	private float m_timeCounter = 0.0f;
    private float m_lastFramerate = 0.0f;
	
    void Update()
    {
        // Frames and time are added up until m_refreshTime has passed. For example, 30 frames in
        // 0.5 seconds shows "60 fps". The frame that refreshes the label is not counted.
        if( m_timeCounter < m_refreshTime )
        {
            m_timeCounter += Time.deltaTime;
            m_frameCounter++;
        }
        else
        {
            //This code will break if you set your m_refreshTime to 0, which makes no sense.
            m_lastFramerate = (float)m_frameCounter/m_timeCounter;
            m_FrameRateLabel.text = string.Format ("{0:0} fps", m_lastFramerate );
            m_frameCounter = 0;
            m_timeCounter = 0.0f;
        }
    }
}
