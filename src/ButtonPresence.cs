/*
 * Shakes the object's scale at random intervals; each Shake schedules the next after a new random
 * delay between MinDelay and MaxDelay.
 */
using System;
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

public class ButtonPresence : MonoBehaviour {

	public float MinDelay = 1f;
	public float MaxDelay = 10f;
	public float Duration= 1f;
	public float Strength = 0.2f;

	void Start () {
		Invoke("Shake", UnityEngine.Random.Range(MinDelay, MaxDelay));
	}
	
	private void Shake()
	{
		transform.DOShakeScale(Duration, Strength, 10, 90, true);
		Invoke("Shake", UnityEngine.Random.Range(MinDelay, MaxDelay));
	}
}
