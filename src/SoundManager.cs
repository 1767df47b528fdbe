using UnityEngine;

/// <summary>
/// Holds the game's audio sources: AudioFx for sound effects, AudioFx2 for the GAF effect sounds,
/// AudioMusic for the music. The last one awoken is the Instance.
/// </summary>
public class SoundManager : MonoBehaviour
{
    public static SoundManager Instance;

    public AudioSource AudioFx;
    public AudioSource AudioFx2;
    public AudioSource AudioMusic;

    void Awake()
    {
        Instance = this;
    }
}
