/*
 * Drives the emulator through a play session: StartGame starts it, as multiplayer only in
 * Multiplayer_Online mode, and tells the cheat manager. The pause button pauses it and opens a
 * pause dialog whose buttons resume, open options over it, share the stored high score or go back
 * to the menu. SaveAndCloseWhenCompleted closes the dialog kept by the last OnPauseClicked, so
 * that call must come first.
 */
using UnityEngine;

public class PlayGameScene : SceneBase
{
    public GameManager gameManager;
    public PhoenixManager phoenixManager;
    public CheatManager cheatManager;
    public Cheat cheat;
    public bool isInterruptedByRewardVideo;

    public DialogPause prefabDialogPause;
    public DialogOptions prefabDialogOptions;
    DialogPause dialogPause;

    public void StartGame()
    {
        phoenixManager.StartGame(gameManager.ModePlay == GameManager.PlayingMode.Multiplayer_Online);
        cheatManager.OnGameStarted();
    }

    public void InterruptGame()
    {
        phoenixManager.Pause();
    }

    public void ReturnToGame(string data)
    {
        phoenixManager.Resume();
    }

    public int GetGenesisHighScore()
    {
        return phoenixManager.GetValueAtAddress(GameConfigs.HIGH_SCORE_ADDRESS, true);
    }

    /// <summary>Saves the state, starts its cloud sync and closes the pause menu, back to the game.</summary>
    public void SaveAndCloseWhenCompleted()
    {
        AccountManager.Instance.SyncSave(phoenixManager.SaveState());
        dialogPause.OnCloseClicked(BaseGameDialog.NO_SFX);
    }

    public void OnPauseClicked()
    {
        InterruptGame();
        dialogPause = (DialogPause)gameManager.DIALOG_OPENER.OpenDialog(prefabDialogPause);
        dialogPause.onResumeButtonClicked = sender => ReturnToGame(null);
        dialogPause.onMainButtonClicked = BackToMainMenu;
        dialogPause.onOptionsButtonClicked = sender => gameManager.DIALOG_OPENER.OpenDialog(prefabDialogOptions);
        dialogPause.onShareButtonClicked = sender => ServicesManager.Instance.ShareScore(GetGenesisHighScore());
    }

    /// <summary>
    /// Ends cheats and stops the emulator, then resets the mode to Single so the next StartGame is
    /// single-player unless the mode is set again. It closes every dialog and hides this scene;
    /// deactivating the scene also stops coroutines started on it, such as CallActionDelay's.
    /// </summary>
    void BackToMainMenu(string scene)
    {
        cheatManager.OnGameEnded();
        phoenixManager.StopGame();
        gameManager.ModePlay = GameManager.PlayingMode.Single;
        gameManager.DIALOG_OPENER.CloseAllDialogs();
        gameObject.SetActive(false);
        gameManager.MainMenuScene.gameObject.SetActive(true);
    }
}
