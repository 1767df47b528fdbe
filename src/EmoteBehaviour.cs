/*
 * Shows and hides a set of emote objects with scale tweens; ToggleEmotes flips AreEmotesVisible,
 * whose setter starts the tweens. Showing activates each emote and grows it to full size,
 * staggered by index. Hiding shrinks all emotes at once and deactivates each one when its tween
 * ends.
 */
using DG.Tweening;
using UnityEngine;

public class EmoteBehaviour : MonoBehaviour
{
    public GameObject[] GosEmotes;

    bool areEmotesVisible;

    public bool AreEmotesVisible
    {
        get { return areEmotesVisible; }
        set
        {
            areEmotesVisible = value;

            if (areEmotesVisible)
            {
                for(int i = 0; i < GosEmotes.Length; i++)
                {
                    GosEmotes[i].SetActive(true);
                    // The delay grows by 0.05 seconds per index, so three emotes start at 0, 0.05
                    // and 0.1 seconds.
                    GosEmotes[i].transform.DOScale(Vector3.one, 0.2f).SetDelay(i * 0.05f);
                }
            }
            else
            {
                for (int i = 0; i < GosEmotes.Length; i++)
                {
                    // Copied so each closure reaches its own emote rather than the last value of
                    // the loop. Shown again meanwhile, the emote stays active.
                    int index = i;
                    GosEmotes[i].transform.DOScale(Vector3.zero, 0.2f).OnComplete(() => GosEmotes[index].SetActive(areEmotesVisible));
                }
            }
        }
    }

    Vector3[] PosEmotes = new Vector3[3];

    /// <summary>
    /// Stores each emote's starting local position under the same index it has in GosEmotes.
    /// </summary>
    void Awake()
    {
        for(int i = 0; i < GosEmotes.Length; i++)
        {
            PosEmotes[i] = GosEmotes[i].transform.localPosition;
        }
    }

    public void ToggleEmotes()
    {
        AreEmotesVisible = !AreEmotesVisible;
    }
}
