/*
 * Options dialog that flips GameManager.SOUND_ENABLE and rewrites its sound label from a localized
 * on or off key when opened and after each flip.
 */
using MyClasses;
using UnityEngine.UI;

public class DialogOptions : BaseGameDialog
{
    public Text soundLabel;

    public override void OnOpen(string data)
    {
        base.OnOpen(data);
        ShowSoundSetting();
    }

    public void OnSoundClicked()
    {
        gameManager.SOUND_ENABLE = !gameManager.SOUND_ENABLE;
        ShowSoundSetting();
    }

    void ShowSoundSetting()
    {
        soundLabel.text = MyLocalizationManager.LoadKey(gameManager.SOUND_ENABLE ? "_DIALOG_OPTIONS_SOUND_ON" : "_DIALOG_OPTIONS_SOUND_OFF");
    }
}
