using UnityEngine;

public class GameSave : MonoBehaviour
{
    public static GameSave Instance;
    /// <summary>Set once a reward cheat changed the game; scores are then no longer reported.</summary>
    public bool CheatEnabled;

    void Awake()
    {
        Instance = this;
    }
}
