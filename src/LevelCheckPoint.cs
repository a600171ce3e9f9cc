/*
 * Shows one level's checkpoint on the map in one of three looks: a lock icon, a flag animation
 * with a progress bubble, or a trophy icon with a light beam. PopulateCheckPoint chooses the look
 * from the unlock flag and the progress stored by SetProgress, so SetProgress should run first.
 * Setting IsUnLocked to false shows the lock at once, while setting it true changes nothing
 * visible until PopulateCheckPoint runs. A tap sends the configured message to m_Target, passing
 * this checkpoint.
 */
using UnityEngine;

public class LevelCheckPoint : MonoBehaviour
{
	public int m_iCheckPointSequenceId;
	public LevelInfo m_LevelInfo;
	public UISlicedSprite m_LevelIcon;
	public UISlicedSprite m_LightBeam;
	public UISlicedSprite m_FlagAnimation;
	public GameObject m_BubbleWithProgress;

	public GameObject m_Target;
    public string m_CallbackMethodName = "OnLevelSelect";

    
    public bool IsUnLocked 
    {
        get
        {
            return m_bIsUnLocked;
        }

        set
        {
            m_bIsUnLocked = value;
            
            // Only locking has an immediate visual effect; unlocking waits for PopulateCheckPoint.
            if(!m_bIsUnLocked)
            {
                ShowLock();
            }
        }
    }

    public bool IsCurrentLevel
    {
        get
        {
            return m_bIsCurrentLevel;
        }

        set
        {
           m_bIsCurrentLevel = value;            
        }
    }

    public bool m_bIsUnLocked = false;
    public bool m_bIsCurrentLevel = false;

    private float m_CurrentProgress;

    public void SetProgress(float progress)
    {
        m_CurrentProgress = progress;
        // Needs a UISlider on the bubble object, which shows the same progress value.
        m_BubbleWithProgress.GetComponent<UISlider>().sliderValue = progress;
    }

    void Start()
    {
        UIEventListener.Get(gameObject).onClick    += LevelOnTap;
    }

    public void  PopulateCheckPoint()
    {
        if(m_bIsUnLocked == false)
        {
            // A locked checkpoint has its stored progress reset to 0.
            SetProgress(0);
            ShowLock();
            return;
        }   

        // For example, 0.99 plays the flag with its bubble, while 1.0 or more shows the trophy.
        if(m_CurrentProgress < 1f)
        {
            PlayFlagAnimation();
        }
        else
        {
            PlayTrophyGlowAnimation();
        }

	}

    private void PlayTrophyGlowAnimation()
    {
        m_FlagAnimation.gameObject.active   = false;
        m_LightBeam.gameObject.active       = true;  
        m_LevelIcon.gameObject.active       = true;
        m_BubbleWithProgress.gameObject.active = false;      
       
        m_LevelIcon.spriteName              = "map_trophy_icon";
		m_LevelIcon.JuneMakePixelPerfect();
    }
    
    private void PlayFlagAnimation()
    {
        m_FlagAnimation.gameObject.active   = true;
        m_LightBeam.gameObject.active       = false;
        m_LevelIcon.gameObject.active       = false;
        m_BubbleWithProgress.gameObject.active = true;
    }

	void LevelOnTap(GameObject go)
	{
		if (m_Target != null && m_CallbackMethodName != null)
		{	
			// The receiver gets this checkpoint as its argument; the method name defaults to
			// OnLevelSelect.
			m_Target.SendMessage(m_CallbackMethodName, this);		
		}
	}

    void ShowLock()
    {
        m_FlagAnimation.gameObject.active = false;
        m_LevelIcon.gameObject.active   = true;
        m_BubbleWithProgress.gameObject.active = false;  
		// The lock reuses the level icon sprite, as the trophy does.
		m_LevelIcon.spriteName = "map_lock_icon";
		m_LevelIcon.JuneMakePixelPerfect();		
    }
}
