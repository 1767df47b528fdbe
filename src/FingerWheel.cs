using UnityEngine;


public class FingerWheel : MonoBehaviour
{
    public AudioClip clipWheel;
    private float deltatime;

    private void Update()
    {
        deltatime += Time.deltaTime;
    }

    private void OnCollisionEnter2D(Collision2D _col)
    {
        // Contacts within 0.07 s of the last click stay silent, so rapid hits give one click.
        if (deltatime > 0.07f)
        {
            deltatime = 0;
            SoundManager.Instance.AudioFx.PlayOneShot(clipWheel);
        }
    }
}
