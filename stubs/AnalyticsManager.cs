// Stand-in for the analytics service: logs each event.
using UnityEngine;

public class AnalyticsManager : MonoBehaviour
{
    public void PauseMenuOpen() => Debug.Log("Analytics: PauseMenuOpen");

    public void PauseMenuClose() => Debug.Log("Analytics: PauseMenuClose");
}
