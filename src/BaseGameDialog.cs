using UnityEngine;

/// <summary>
/// Base of every dialog, and itself the plain dialog that only shows what it was opened with.
/// </summary>
public class BaseGameDialog : MonoBehaviour
{
    public const string NO_SFX = "NO_SFX";

    public bool CanBeClosedIndirectly = true;
    public string data;
    GameManager manager;

    public GameManager GameManager => manager ? manager : manager = FindObjectOfType<GameManager>();

    public GameManager gameManager => GameManager;

    public AudioController AudioController => GameManager.GetComponent<AudioController>();

    public virtual void OnOpen(string data)
    {
        this.data = data;
    }

    /// <summary>Closes through the dialog opener, with the close sound unless data is NO_SFX.</summary>
    public void OnCloseClicked(string data)
    {
        GameManager.DIALOG_OPENER.CloseDialog(this);
        if (data != NO_SFX)
        {
            AudioController.PlaySfx(SFX_ID.CLOSE);
        }
    }
}
