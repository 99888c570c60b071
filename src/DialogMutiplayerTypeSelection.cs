/*
 * Lets the player pick online or local multiplayer by opening the multiplayer dialog with the
 * string "ONLINE" or "LOCAL", which that dialog's OnOpen uses to choose its mode. Each handler
 * ignores clicks while the main menu's buttons are locked, and clears that lock 0.5 seconds after
 * opening.
 */
using CaldeZa;
using MyClasses;
using DG.Tweening;
using UnityEngine;

public class DialogMutiplayerTypeSelection : BaseGameDialog
{
    #region Private members
    private GameObject mCanvas;

    public BaseGameDialog prefabDialogMultiplayer;

    public GameObject OnlineMulButton;
    public GameObject LocalMulButton;
    #endregion Private members

    #region MonoBehaviour methods

    void Start()
    {

    }


    // Update is called once per frame
    void Update()
    {
    }

    #endregion MonoBehaviour methods

    #region Methods

    public void OnOnlineMultiplayerClicked()
    {
        if (gameManager.MainMenuScene.lockAllButtons)
        {
            return;
        }

        // The multiplayer dialog compares this string exactly, so its casing matters.
        this.GameManager.DIALOG_OPENER.OpenDialog(prefabDialogMultiplayer, "ONLINE");

        gameManager.MainMenuScene.CallActionDelay(() =>
            {
                gameManager.MainMenuScene.lockAllButtons = false;
            }, 500 * 0.001f);
    }

    public void OnLocalMultiplayerClicked()
    {
        if (gameManager.MainMenuScene.lockAllButtons)
        {
            return;
        }

        this.GameManager.DIALOG_OPENER.OpenDialog(prefabDialogMultiplayer, "LOCAL");

        gameManager.MainMenuScene.CallActionDelay(() =>
            {
                gameManager.MainMenuScene.lockAllButtons = false;
            }, 500 * 0.001f);
    }


    #endregion Methods
}
