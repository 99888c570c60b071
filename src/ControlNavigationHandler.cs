/*
 * Keeps the name of the last GameObject reported as the navigation state and logs each change;
 * Awake makes the component Instance.
 */
using MyClasses;
using UnityEngine;

public class ControlNavigationHandler : MonoBehaviour
{
    public static ControlNavigationHandler Instance;
    public string stateName;

    void Awake()
    {
        Instance = this;
    }

    public void SetNewStateName(GameObject state)
    {
        stateName = state.name;
        PhoenixDebug.Log("NAVIGATION", "state " + stateName);
    }
}
