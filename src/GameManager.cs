/*
 * Central game object holding the scenes, the dialog opener, the sound flag and the dialog
 * templates. Its Create methods open a copy of a template through DIALOG_OPENER with the given
 * data and then fill in the copy's texts and callbacks.
 */
using System;
using MyClasses;
using UnityEngine;

public class GameManager : MonoBehaviour
{
    public enum PlayingMode
    {
        Single,
        Multiplayer_Online
    }

    /// <summary>
    /// Static, so it points at the latest loading dialog opened through any manager; closing that
    /// dialog does not clear it.
    /// </summary>
    public static DialogLoading mLoadingDialog;

    public PlayingMode ModePlay;
    public PlayGameScene PlayGameScene;
    public MainMenuScene MainMenuScene;
    public DialogOpener DIALOG_OPENER;
    public bool SOUND_ENABLE = true;

    public DialogConfirmation prefabDialogConfirmation;
    public DialogYesNo prefabDialogYesNo;
    public DialogLoading prefabDialogLoading;

    public DialogConfirmation CreateConfirmationDialog(string data, string title, string content)
    {
        // OnOpen has already run inside OpenDialog with data before the texts below are set. The
        // cast holds because the template is a DialogConfirmation.
        DialogConfirmation dialog = (DialogConfirmation)DIALOG_OPENER.OpenDialog(prefabDialogConfirmation, data);
        dialog.title.text = title;
        dialog.content.text = content;
        return dialog;
    }

    /// <summary>Each button closes the dialog, then calls its callback with data.</summary>
    public void CreateYesNoDialog(string data, string title, string content, string yes, string no, Action<string> onYes, Action<string> onNo = null)
    {
        DialogYesNo dialog = (DialogYesNo)DIALOG_OPENER.OpenDialog(prefabDialogYesNo, data);
        dialog.title.text = title;
        dialog.content.text = content;
        dialog.yesLabel.text = yes;
        dialog.noLabel.text = no;
        dialog.onYes = onYes;
        dialog.onNo = onNo;
    }

    public DialogLoading CreateLoadingDialog(string data, string message, Action<string> onCancel)
    {
        mLoadingDialog = (DialogLoading)DIALOG_OPENER.OpenDialog(prefabDialogLoading, data);
        mLoadingDialog.message.text = message;
        mLoadingDialog.onCancel = onCancel;
        return mLoadingDialog;
    }

    /// <summary>
    /// The two no-internet dialogs differ only in their content key. Retry is the yes button and
    /// calls onRetry; Cancel is the no button and calls onCancel.
    /// </summary>
    public void CreateNoInternetDialog(string data, Action<string> onRetry, Action<string> onCancel = null, object sender = null)
    {
        CreateRetryDialog(data, "_DIALOG_NO_INTERNET_CONTENT", onRetry, onCancel);
    }

    public void CreateNoInternetSignInRequiredDialog(Action<string> onRetry, Action<string> onCancel, string data, bool flag)
    {
        CreateRetryDialog(data, "_DIALOG_NO_INTERNET_SIGNIN_CONTENT", onRetry, onCancel);
    }

    void CreateRetryDialog(string data, string contentKey, Action<string> onRetry, Action<string> onCancel)
    {
        // Title and button texts all come from localization, falling back to the key itself.
        CreateYesNoDialog(data, MyLocalizationManager.LoadKey("_DIALOG_NO_INTERNET_TITLE"), MyLocalizationManager.LoadKey(contentKey),
            MyLocalizationManager.LoadKey("_DIALOG_BUTTON_RETRY"), MyLocalizationManager.LoadKey("_DIALOG_BUTTON_CANCEL"), onRetry, onCancel);
    }
}
