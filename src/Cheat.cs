/*
 * Base of the per-game cheats. CheatManager creates one subclass and calls Initialise, and the
 * rewards dialog calls the two Apply methods, which here only log.
 */
using MyClasses;
using UnityEngine;

/// <summary>A game's in-game reward cheats; this base has none.</summary>
public class Cheat : MonoBehaviour
{
    public virtual void Initialise(AdsManager ads, PhoenixManager phoenixmanager)
    {
    }

    public virtual bool IsAlreadyShowInterstitialAdsOnEndLevel()
    {
        return false;
    }

    public virtual void ApplyFirstCheat()
    {
        PhoenixDebug.Log("CHEAT", "no first cheat for this game");
    }

    public virtual void ApplySecondCheat()
    {
        PhoenixDebug.Log("CHEAT", "no second cheat for this game");
    }
}
