/*
 * Dialog filled by GameManager.CreateYesNoDialog; each button closes it with the close sound, then
 * passes its opening data to that button's callback.
 */
using System;
using UnityEngine.UI;

public class DialogYesNo : BaseGameDialog
{
    public Text title;
    public Text content;
    public Text yesLabel;
    public Text noLabel;
    public Action<string> onYes;
    public Action<string> onNo;

    public void OnYesClicked()
    {
        OnCloseClicked(null);
        onYes?.Invoke(data);
    }

    public void OnNoClicked()
    {
        OnCloseClicked(null);
        onNo?.Invoke(data);
    }
}
