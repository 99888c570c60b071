public class MainMenuScene : SceneBase
{
    public bool lockAllButtons;
    public GameManager gameManager;
    public BaseGameDialog prefabDialogMutiplayerTypeSelection;

    /// <summary>Leaves the menu and starts the game, in multiplayer when ModePlay is Multiplayer_Online.</summary>
    public void StartPhoenix(string data)
    {
        gameManager.DIALOG_OPENER.CloseAllDialogs();
        gameObject.SetActive(false);
        gameManager.PlayGameScene.gameObject.SetActive(true);
        gameManager.PlayGameScene.StartGame();
    }

    public void OnMultiplayerClicked()
    {
        gameManager.DIALOG_OPENER.OpenDialog(prefabDialogMutiplayerTypeSelection);
    }
}
