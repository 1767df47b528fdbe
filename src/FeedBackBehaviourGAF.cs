/*
 * Spawns a GAF animation prefab for an effect index, plays a matching sound, and destroys the
 * spawned object once that sound's length has elapsed. The index picks the prefab path, the sound
 * path or preloaded clip, and fixed offsets or detachment for some effects. The coroutine version
 * waits first and always loads its sound by path.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class FeedBackBehaviourGAF : MonoBehaviour
{
    /// <summary>
    /// Enum values are used as indices into pathFX_GAF, pathSound_GAF and clips, so those lists
    /// must be ordered to match.
    /// </summary>
    public enum e_ElemGAF
    {
        DEATH,
        HEAL,
        PINATA,
        TRIGGER,
        WHOOP,
        ATTACK,
        PUT,
        PUTPOOP,
        COUNT
    }
    public AudioClip[] clips;
    public List<string> pathFX_GAF;
    public List<string> pathSound_GAF;
    public GAF.Core.GAFBakedMovieClip EffectPoop;

    private string sortingLayerName;
    /// <summary>
    /// Setting this also writes to EffectPoop, so EffectPoop must be assigned before the setter
    /// runs.
    /// </summary>
    public string SortingLayerName
    {
        get { return sortingLayerName; }
        set
        {
            sortingLayerName = value;
            EffectPoop.settings.spriteLayerName = value;
        }
    }

    public void CreateEffect(int _index)
    {
        var effectGAF = Instantiate(Resources.Load(pathFX_GAF[_index]), transform.position, transform.rotation, transform) as GameObject;
        effectGAF.transform.localScale = Vector3.one;

        if (_index == (int)e_ElemGAF.ATTACK)
        {
            effectGAF.transform.localPosition = new Vector3(-65, 135, 0);
        }

        if (_index == (int)e_ElemGAF.PUT || _index == (int)e_ElemGAF.PUTPOOP)
        {
            effectGAF.transform.localPosition = new Vector3(5, -175, 0);
        }

        effectGAF.GetComponent<GAF.Core.GAFBakedMovieClip>().settings.spriteLayerName = SortingLayerName;
        // Detaching death and pinata effects leaves them at the spawn position instead of
        // following this object.
        if (_index == (int)e_ElemGAF.DEATH || _index == (int)e_ElemGAF.PINATA)
            effectGAF.transform.parent = null;

        AudioClip clip;
        // A preloaded clip is used when clips has an entry at this index; otherwise the clip is
        // loaded by path.
        if (clips != null && clips.Length > _index)
        {
            clip = clips[_index];
        }
        else
        {
            clip = Resources.Load<AudioClip>(pathSound_GAF[_index]);
        }
        SoundManager.Instance.AudioFx2.PlayOneShot(clip);
        // The effect object lives exactly as long as the sound clip.
        Destroy(effectGAF, clip.length);
    }

    public IEnumerator CreateEffectRoutine(int _index)
    {
        // Whoop is delayed one second; every other index waits one frame.
        if (_index == (int)e_ElemGAF.WHOOP)
            yield return new WaitForSeconds(1);
        else
            yield return 0;

        var effectGAF = Instantiate(Resources.Load(pathFX_GAF[_index]), transform.position, transform.rotation, transform) as GameObject;
        effectGAF.transform.localScale = Vector3.one;

        if (_index == (int)e_ElemGAF.ATTACK)
        {
            effectGAF.transform.localPosition = new Vector3(-65, 135, 0);
        }

        if (_index == (int)e_ElemGAF.PUT || _index == (int)e_ElemGAF.PUTPOOP)
        {
            effectGAF.transform.localPosition = new Vector3(5, -175, 0);
        }

        effectGAF.GetComponent<GAF.Core.GAFBakedMovieClip>().settings.spriteLayerName = SortingLayerName;
        if (_index == (int)e_ElemGAF.DEATH || _index == (int)e_ElemGAF.PINATA)
            effectGAF.transform.parent = null;

        var clip = Resources.Load<AudioClip>(pathSound_GAF[_index]);
        SoundManager.Instance.AudioFx.PlayOneShot(clip);
        Destroy(effectGAF, clip.length);
    }
}
