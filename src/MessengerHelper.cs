/*
 * Runs Messenger.Cleanup whenever this component is disabled, which Unity also does just before
 * the component is destroyed.
 */
using UnityEngine;

public sealed class MessengerHelper : MonoBehaviour
{
    void Awake()
    {
    }

    // calls messenger cleanup
    public void OnDisable()
    {
        Messenger.Cleanup();      
    }
}
