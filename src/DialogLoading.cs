/*
 * Loading dialog: FinishedLoading closes it silently, while Cancel closes it with the close sound
 * and then hands its opening data to onCancel.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class DialogLoading : BaseGameDialog
{
    public Text message;
    public GameObject cancelButton;
    public Action<string> onCancel;

    public void FinishedLoading(string data)
    {
        OnCloseClicked(NO_SFX);
    }

    public void SetActiveButton(bool active)
    {
        cancelButton.SetActive(active);
    }

    public void OnCancelClicked()
    {
        OnCloseClicked(null);
        onCancel?.Invoke(data);
    }
}
