/*
 * Clicking swaps the idle clip for the action clip, then swaps back once the action's length has
 * passed. For example, 60 frames at 30 fps lasts 2 seconds.
 */
using UnityEngine;
using GAF;
using GAF.Core;


public class BackgroundClickable : MonoBehaviour
	{

	public GAFBakedMovieClip GAF_Idle;
	public GAFBakedMovieClip GAF_Action;

	private void OnMouseDown()
		{
		GAF_Idle.pause();
		GAF_Idle.gameObject.SetActive(false);

		GAF_Action.gameObject.SetActive(true);
		GAF_Action.gotoAndPlay(0);

		float time = (float)GAF_Action.getFramesCount() / GAF_Action.settings.targetFPS;
		Invoke("OnStopPlay", time);
		}

	public void OnStopPlay()
		{
		GAF_Action.pause();
		GAF_Action.gameObject.SetActive(false);

		GAF_Idle.gameObject.SetActive(true);
		GAF_Idle.gotoAndPlay(0);
		}
	}
