using UnityEngine.UI;

/// <summary>A title and a message; its button is OnCloseClicked.</summary>
public class DialogConfirmation : BaseGameDialog
{
    public Text title;
    public Text content;
    public bool ClosePreviousDialogs;
}
