/*
 * Plays one mood animation at a time for an avatar. Setting Mood hides and pauses the previous
 * clip, restarts the new one, and schedules Fin for when it ends. Fin returns to NORMAL, but
 * NORMAL and RAGE are left as they are. TROLL, SAD and ANGRY also play a sound, loaded in Awake
 * from IdAvatar.
 */
using UnityEngine;
using GAF.Core;
using DG.Tweening;
using UnityEngine.UI;

public class AvatarBehaviour : MonoBehaviour
	{

	public enum Face_Mood
		{
		NORMAL = 0,
		TROLL,
		SAD,
		ANGRY,
		RAGE
		};

	#region Audio Mood
	private AudioClip[] Audio_Mood;
	#endregion

	#region GAF
	public GAFBakedMovieClip[] GAF_Moods;
	#endregion

	public SpriteRenderer SpRendCards;

	public Face_Mood old;
	private Face_Mood mood;
	public int IdAvatar = 1;
	
	
	private void Awake()
		{
		Audio_Mood = new AudioClip[3];
		Audio_Mood[0] = Resources.Load("Prefab/Avatars/Avatars_Sound/emo" + IdAvatar + "_1") as AudioClip;
		Audio_Mood[1] = Resources.Load("Prefab/Avatars/Avatars_Sound/emo" + IdAvatar + "_2") as AudioClip;
		Audio_Mood[2] = Resources.Load("Prefab/Avatars/Avatars_Sound/emo" + IdAvatar + "_3") as AudioClip;
		}

	public Face_Mood Mood
		{
		get
			{
			return mood;
			}

		set
			{
			mood = value;

			// Drops a pending Fin from the previous mood so it cannot reset this new mood early.
			CancelInvoke();
			GAF_Moods[(int)old].gameObject.SetActive(false);
			GAF_Moods[(int)old].pause();
			old = value;

			GAF_Moods[(int)value].gameObject.SetActive(true);
			GAF_Moods[(int)value].gotoAndPlay(0);

			Invoke("Fin", GAF_Moods[(int)value].duration());

			if((value == Face_Mood.TROLL) || (value == Face_Mood.SAD) || (value == Face_Mood.ANGRY))
				{
				// TROLL, SAD and ANGRY are 1 to 3, so minus one gives indices 0 to 2; a clip that
				// failed to load is null and is skipped.
				if(Audio_Mood[(int)value - 1])
					SoundManager.Instance.AudioFx.PlayOneShot(Audio_Mood[(int)value - 1]);
				}
			}
		}

	private void Fin()
		{
		if((old != Face_Mood.NORMAL) && (old != Face_Mood.RAGE))
			Mood = Face_Mood.NORMAL;
		}

	}
