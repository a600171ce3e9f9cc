/*
 * One second after Start, fades the screen from white and flags a capture. The next LateUpdate
 * reads m_RT into a PNG saved under persistentDataPath. That file is then loaded back as this
 * object's UITexture, and its first two children are activated.
 */
using UnityEngine;
using System.Collections;
using System.IO;

public class CaptureScreen : MonoBehaviour
{

	public Camera m_camera;
	public RenderTexture m_RT;
	bool m_takeScreenshot = false;	
	
	string filename = "njdashwin.png";
	public void Start()
	{
        Invoke("TakeScreenshot",1f);
    }
   
	public void TakeScreenshot()
	{
		ScreenFade.Fade(Color.white, 1f, 0f, 0.5f, 0f, true);
		m_takeScreenshot = true;
	}
	
	public void ShareScreenshot()
	{
		if(File.Exists(Application.persistentDataPath + "/"+filename))
		{
		}
	}
    void LateUpdate()
    {
        if (m_takeScreenshot)
        {
            Texture2D image = new Texture2D(m_RT.width, m_RT.height, TextureFormat.RGB24, false);
            m_camera.Render();
            // ReadPixels copies from the active render texture, so m_RT is made active for the
            // read and reset afterwards.
            RenderTexture.active = m_RT;
            image.ReadPixels(new Rect(0f, 0f, m_RT.width, m_RT.height), 0, 0);
            RenderTexture.active = null;
            byte[] bytes = image.EncodeToPNG();

			File.WriteAllBytes(Application.persistentDataPath + "/"+filename, bytes);

            Destroy(image);
            m_takeScreenshot = false;
            ShowScreenshot();
        }
    }

    void ShowScreenshot()
    {
		// Retries once a second until the saved file exists.
		if(!File.Exists(Application.persistentDataPath + "/"+filename))
		{
			Invoke("ShowScreenshot",1f);
			return;
		}
		
		StartCoroutine(LoadScreenshot());
    }
	
	IEnumerator LoadScreenshot()
    {
		WWW www = new WWW("file://"+Application.persistentDataPath + "/"+filename);

        yield return www;

        if (www.error != null)
            Debug.LogError("WWW Error: " + www.error);

        GetComponent<UITexture>().mainTexture = www.texture;
        transform.GetChild(0).gameObject.SetActive(true);
        transform.GetChild(1).gameObject.SetActive(true);
    }

}
