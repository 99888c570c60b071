/*
 * Tracks one cloud save upload at a time. SyncSave starts it and the SDK's callbacks end it
 * through EndSync, while RegisterSaveSyncingCallback stores the single callback pair and arms a
 * timeout.
 */
using System;
using CaldeZa;
using UnityEngine;

/// <summary>The player's account: the no-ads purchase and the cloud sync of saves.</summary>
public class AccountManager : MonoBehaviour
{
    public enum ESaveSyncingError
    {
        TIMEOUT,
        ERROR
    }

    public static AccountManager Instance;
    public PhoenixSDK sdk;
    public bool IsSaveSyncing;
    Action onSyncSuccess;
    Action<ESaveSyncingError> onSyncFail;

    void Awake()
    {
        Instance = this;
    }

    public bool IsNoAdsVersion(int indexGame)
    {
        return sdk.IsNoAdsPaid(indexGame);
    }

    public void SyncSave(byte[] save)
    {
        IsSaveSyncing = true;
        sdk.UploadSave(save, () => EndSync(null), () => EndSync(ESaveSyncingError.ERROR));
    }

    /// <summary>Exactly one callback runs: success, ERROR when the sync fails, TIMEOUT when it still runs after timeoutSeconds.</summary>
    public void RegisterSaveSyncingCallback(Action onSuccess, Action<ESaveSyncingError> onFail, float timeoutSeconds)
    {
        onSyncSuccess = onSuccess;
        onSyncFail = onFail;
        // Cancelling first means that registering again restarts the timer instead of leaving two
        // running.
        CancelInvoke("SyncTimedOut");
        Invoke("SyncTimedOut", timeoutSeconds);
    }

    void SyncTimedOut()
    {
        EndSync(ESaveSyncingError.TIMEOUT);
    }

    void EndSync(ESaveSyncingError? error)
    {
        // After a timeout the upload is still running, so the flag stays set until the SDK
        // answers.
        if (error != ESaveSyncingError.TIMEOUT)
        {
            IsSaveSyncing = false;
        }
        CancelInvoke("SyncTimedOut");
        // The pair is cleared before it is called, so later endings find no callback, and a
        // callback that registers anew keeps its new registration.
        Action onSuccess = onSyncSuccess;
        Action<ESaveSyncingError> onFail = onSyncFail;
        onSyncSuccess = null;
        onSyncFail = null;
        if (error == null)
        {
            onSuccess?.Invoke();
        }
        else
        {
            onFail?.Invoke(error.Value);
        }
    }
}
