/*
 * RefreshCard sets the card's meme and flag and redraws it. LaunchScraper plays the animation,
 * moves the card to the centre, fades the group and pops in the scrap count.
 */
using UnityEngine;
using TMPro;
using GAF.Core;
using DG.Tweening;

public class ScrapTransformerView : MonoBehaviour
{

	public CardUI Card;

	public CanvasGroup CanvasGroup;

	public GAFBakedMovieClip gafAnim;


	public TextMeshPro TxtNbScraps;
	
	public void RefreshCard (Data_Meme _meme, bool _isGold)
	{
		Card.Meme = _meme;
		Card.IsPoop = _isGold;

		Card.Refresh (Card);
	}

	public void LaunchScraper(int amount)
	{
		gafAnim.play();

		Card.transform.DOLocalMove(Vector3.zero, 0.5f);
		CanvasGroup.DOFade(0, 0.5f);

		TxtNbScraps.text = amount.ToString();
		TxtNbScraps.transform.DOScale(1, 1).SetEase (Ease.OutElastic);
	}
}
