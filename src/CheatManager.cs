/*
 * Ties a cheat to one game. OnGameStarted creates a fresh object holding the cheat and hands the
 * cheat to the play scene, and OnGameEnded destroys that object.
 */
using UnityEngine;

/// <summary>Adds the cheat of GameConfigs.indexGame when a game starts and removes it when the game ends.</summary>
public class CheatManager : MonoBehaviour
{
    public AdsManager adsManager;
    public PlayGameScene playGameScene;
    public DialogCharacterSwitch prefabDialogCharacterSwitch;
    GameObject cheatObject;

    public void OnGameStarted()
    {
        cheatObject = new GameObject("Cheat");
        // Index 0 picks the first cheat type, and any other index picks the second.
        Cheat cheat = GameConfigs.indexGame == 0 ? cheatObject.AddComponent<StreetsOfRageCheat>() : cheatObject.AddComponent<StreetsOfRage2Cheat>();
        cheat.Initialise(adsManager, playGameScene.phoenixManager);
        playGameScene.cheat = cheat;
        // Only the second type gets this manager, the character switch prefab and the end-level ad
        // event, and OnGameEnded stops that event again.
        if (cheat is StreetsOfRage2Cheat cheat2)
        {
            cheat2.cheatManager = this;
            cheat2.dialogCharacterSwitch = prefabDialogCharacterSwitch;
            cheat2.StartEventShowInterstitialAdsOnEndLevel();
        }
    }

    public void OnGameEnded()
    {
        (playGameScene.cheat as StreetsOfRage2Cheat)?.StopEventShowInterstitialAdsOnEndLevel();
        Destroy(cheatObject);
    }
}
