using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Opens each dialog as a new copy of its prefab and keeps the open ones in order. When the last one
/// closes during play the game runs again.
/// </summary>
public class DialogOpener : MonoBehaviour
{
    public GameManager gameManager;
    public List<BaseGameDialog> openDialogs = new List<BaseGameDialog>();

    public BaseGameDialog OpenDialog(BaseGameDialog prefab, string data = null)
    {
        BaseGameDialog dialog = Instantiate(prefab);
        openDialogs.Add(dialog);
        dialog.gameObject.SetActive(true);
        dialog.OnOpen(data);
        return dialog;
    }

    /// <summary>A confirmation with ClosePreviousDialogs also closes the earlier dialogs that can be closed indirectly.</summary>
    public void CloseDialog(BaseGameDialog dialog)
    {
        int index = openDialogs.IndexOf(dialog);
        if (index < 0)
        {
            return;
        }
        List<BaseGameDialog> closing = dialog is DialogConfirmation { ClosePreviousDialogs: true }
            ? openDialogs.Take(index).Where(d => d.CanBeClosedIndirectly).ToList()
            : new List<BaseGameDialog>();
        closing.Add(dialog);
        closing.ForEach(Close);
        if (openDialogs.Count == 0 && gameManager.PlayGameScene.gameObject.activeSelf)
        {
            gameManager.PlayGameScene.ReturnToGame(null);
        }
    }

    public void CloseAllDialogs() => openDialogs.ToList().ForEach(Close);

    void Close(BaseGameDialog dialog)
    {
        openDialogs.Remove(dialog);
        Destroy(dialog.gameObject);
    }
}
