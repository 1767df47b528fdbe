/*
 * On each enable after the first, or on every enable when OnFirstEnable is set, scales the object
 * from zero to ScaleFactor with an elastic ease. When GoBack is set, it shrinks back to zero after
 * a half-second pause.
 */
using UnityEngine;

using DG.Tweening;

public class RefreshFeedBack : MonoBehaviour {
	public float ScaleFactor = 3f;
	public bool GoBack = true;

	private SpriteRenderer sprBack;

	public bool OnFirstEnable;
	private bool isFirstTime = true;

	public void OnEnable()
	{
		if (isFirstTime && !OnFirstEnable)
		{
			isFirstTime = false;
			return;
		}

		transform.localScale = Vector3.zero;
		// Needs at least one child, whose rotation is reset.
		transform.GetChild (0).localEulerAngles = Vector3.zero;

		var seq = DOTween.Sequence();
		seq.Append (transform.DOScale (ScaleFactor, 0.5f).SetEase (Ease.OutElastic));
		if(GoBack)
			seq.Append (transform.DOScale (0, 0.25f).SetEase (Ease.InOutSine).SetDelay(0.5f));
	}
	
}
