/*
 * Keeps this object across scene loads and clears all Messenger listeners when disabled.
 */
using UnityEngine;

/// <summary>
/// 消息传递
/// </summary>
public sealed class MessengerHelper : MonoBehaviour
{
    void Awake()
    {
        DontDestroyOnLoad(this.gameObject);
    }

    public void OnDisable()
    {
        Messenger.Cleanup();
    }
}
