using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Runs work handed over from other threads (SDK callbacks) on the main thread.
/// </summary>
public class UnityMainThreadDispatcher : MonoBehaviour
{
    private static UnityMainThreadDispatcher _instance;

    public static UnityMainThreadDispatcher Instance()
    {
        if (_instance == null)
        {
            _instance = FindObjectOfType<UnityMainThreadDispatcher>();
            if (_instance == null)
            {
                GameObject go = new GameObject("UnityMainThreadDispatcher");
                _instance = go.AddComponent<UnityMainThreadDispatcher>();
                DontDestroyOnLoad(go);
            }
        }
        return _instance;
    }

    /// <summary>
    /// Starts the coroutine on this object, on the main thread.
    /// </summary>
    public void Enqueue(IEnumerator action)
    {
        Engine.Post(() => StartCoroutine(action));
    }

    public void Enqueue(Action action)
    {
        Engine.Post(action);
    }
}
