using UnityEngine;

public class HUDFPS : MonoBehaviour
{
	public UILabel m_FPSLabel;
	
	public float updateInterval = 0.5F;
	private float accum = 0; // FPS accumulated over the interval
	private int frames = 0; // Frames drawn over the interval
	private float timeleft; // Left time for current interval
	
	// Use this for initialization
	void Start ()
	{
		this.timeleft = this.updateInterval;
	}
	
	// Update is called once per frame
	void Update ()
	{
		this.timeleft -= Time.deltaTime;
		// Each frame adds its instantaneous rate, scaled by timeScale; the label shows their
		// average over the interval.
		this.accum += Time.timeScale / Time.deltaTime;
		++this.frames;
		
		// Interval ended - update GUI text and start new interval
		if (this.timeleft <= 0.0) {
			
			// Example: 15 frames summing to 450 give 30.00 FPS, shown green.
			float fps = this.accum / this.frames;
			string format = System.String.Format("{0:F2} FPS",fps);
		
			this.m_FPSLabel.text = format;
		
			if(fps < 10)
				this.m_FPSLabel.material.color = Color.red;
			else if(fps < 30)
				this.m_FPSLabel.material.color = Color.yellow;
			else
				this.m_FPSLabel.material.color = Color.green;
			
			// The interval and sums reset only after a label update.
			this.timeleft = this.updateInterval;
			this.accum = 0.0F;
			this.frames = 0;
		}
    }
}
