/*
 * Logs one message five seconds after Start and another five seconds after that; the remaining
 * methods are empty.
 */
using UnityEngine;


public class SDKIntegrationTestScript : MonoBehaviour
{
	void Start()
	{
		this.Invoke("Identify", 5);
	}

	void Identify()
	{
        Util.Log("Starting segment identify");
		this.Invoke("SendEvent", 5);
	}

	void SendEvent()
	{
		Util.Log("send event invoked");
	}

	void SendScreenEvent()
	{
	}

	void Update()
	{
	}
}
