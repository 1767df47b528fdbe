/*
 * Unity component with toss, first-draw and mulligan steps, all with empty bodies.
 */
using UnityEngine;

public class MatchManager : MonoBehaviour
{
	public void Toss ()
	{
	}

	public void FirstDraw ()
	{
	}

	public void Mulligan ()
	{
	}
}
