/// <summary>Opened with "save": its button saves as the play scene does.</summary>
public class DialogSaveLoad : BaseGameDialog
{
    public void OnSaveClicked()
    {
        gameManager.PlayGameScene.SaveAndCloseWhenCompleted();
        OnCloseClicked(NO_SFX);
    }
}
