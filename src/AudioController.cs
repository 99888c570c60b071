using UnityEngine;

public enum SFX_ID
{
    OPEN,
    CLOSE
}

/// <summary>Plays the sound effects while GameManager.SOUND_ENABLE is on.</summary>
public class AudioController : MonoBehaviour
{
    public AudioSource source;
    public AudioClip[] clips;

    public void PlaySfx(SFX_ID id)
    {
        if (GetComponent<GameManager>().SOUND_ENABLE)
        {
            source.PlayOneShot(clips[(int)id]);
        }
    }
}
