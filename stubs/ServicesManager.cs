// Stand-in for the sign-in and leaderboard service: the local user signs in at start while the
// device is online; the leaderboard keeps each user's best score; a share is logged.
using System;
using System.Collections.Generic;
using UnityEngine;

public class ServicesManager : MonoBehaviour
{
    public static ServicesManager Instance;
    public Dictionary<string, long> leaderboard = new Dictionary<string, long>();

    void Awake()
    {
        Instance = this;
        Social.localUser.authenticated = Application.internetReachability != NetworkReachability.NotReachable;
    }

    public bool IsUserSignIn() => Social.localUser.authenticated;

    public void ReportScore(long score, Action<bool> callback)
    {
        if (!IsUserSignIn())
        {
            callback(false);
            return;
        }
        leaderboard.TryGetValue(Social.localUser.id, out long best);
        leaderboard[Social.localUser.id] = Math.Max(best, score);
        Debug.Log("Leaderboard: " + Social.localUser.id + " best " + leaderboard[Social.localUser.id]);
        callback(true);
    }

    public void ShareScore(int score) => Debug.Log("Share: high score " + score);
}
