/// <summary>
/// Reward dialog whose buttons apply the play scene's current first or second cheat.
/// </summary>
public class DialogRewards : BaseGameDialog
{
    public void OnFirstCheatClicked()
    {
        gameManager.PlayGameScene.cheat.ApplyFirstCheat();
    }

    public void OnSecondCheatClicked()
    {
        gameManager.PlayGameScene.cheat.ApplySecondCheat();
    }
}
