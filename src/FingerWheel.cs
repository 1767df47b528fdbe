/*
 * Plays a wheel click sound on 2D collisions, at most once per 0.07 seconds, timing the gap with a
 * per-frame accumulated counter.
 */
using UnityEngine;


public class FingerWheel : MonoBehaviour
{
    public AudioClip clipWheel;
    private float timeSinceClick;

    private void Update()
    {
        timeSinceClick += Time.deltaTime;
    }

    private void OnCollisionEnter2D(Collision2D _col)
    {
        if (timeSinceClick > 0.07f)
        {
            timeSinceClick = 0;
            SoundManager.Instance.AudioFx.PlayOneShot(clipWheel);
        }
    }
}
