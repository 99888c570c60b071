using System;
using UnityEngine;

/// <summary>The device's internet connection, and the retry of an action that needed it.</summary>
public class NetworkManager : MonoBehaviour
{
    public static NetworkManager Instance;
    public Action<bool> onRetryCallback;

    public bool IsConnect => Application.internetReachability != NetworkReachability.NotReachable;

    void Awake()
    {
        Instance = this;
    }

    public void OnConnectionRetry(string data)
    {
        onRetryCallback?.Invoke(IsConnect);
    }
}
