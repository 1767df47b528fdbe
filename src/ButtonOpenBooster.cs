/*
 * Runs the booster opening sequence. LaunchBooster loads the booster's clip, hides GoElements and
 * resets the step. Each OpenAnim call resumes the clip, and Update pauses it at each frame in
 * tabSteps. After the last frame, OpenBoosterCoroutine fetches the server results, shows each card
 * or scrap in a grid, may unlock an avatar, refreshes player data and shows GoEnd. End shrinks the
 * shown items, and ReOk restores GoElements one second later.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using GAF.Core;
using System;
using TMPro;
using UnityEngine.Assertions;
using UnityEngine.SocialPlatforms;
using Image = UnityEngine.UI.Image;

public class ButtonOpenBooster : MonoBehaviour
{
    public AudioClip[] AudioClipsBooster;
    public AudioClip[] ClipGetCards;
    public AudioClip ClipUnwrap;
    /// <summary>
    /// These are the frame numbers where the clip pauses. The step index also selects the sound in
    /// AudioClipsBooster.
    /// </summary>
    uint[] tabSteps = new uint[] { 14, 28, 42, 56, 140 };
    public Transform TforShacking;
    public GameObject[] GoElements;
    public GameObject GoCardBack;
    private GAFBakedMovieClip currentAnimBooster;
    private int currentIdBooster;
    private int currentStep;
    /// <summary>
    /// Starting at -1 means no step's sound counts as already played.
    /// </summary>
    private int oldAudioStep = -1;
    public GameObject prefabCard;
    List<GameObject> instances;

    public Sprite[] SpsAvatars;
    public Image ImgAvatarUnlocked;
    public GameObject GoEnd;

    /// <summary>
    /// Call every frame while booster is drag to open
    /// </summary>
    public void OpenAnim()
    {
        if (currentAnimBooster == null)
        {
            return;
        }
        // Each step's sound plays once, because oldAudioStep only catches up when the clip is
        // resumed below.
        if (oldAudioStep != currentStep)
        {
            SoundManager.Instance.AudioFx.PlayOneShot(AudioClipsBooster[currentStep]);
        }
      
        //Anim Shake the booster when it's drag a little bit
        TforShacking.DOShakePosition(0.25f, new Vector2(10, 10), 100, 180).OnComplete(delegate ()
        {
            // A zero-length move snaps the booster back to its resting position, so repeated
            // shakes do not drift.
            TforShacking.DOLocalMove(Vector3.zero,0);
        });

        //Check if Booster animation is already playing
        if (currentAnimBooster.isPlaying())
        {
            return;
        }
        currentAnimBooster.play();
        oldAudioStep = currentStep;
    }

    void Update()
    {
        // For example, step 0 plays until frame 14, then pauses and becomes step 1. The next
        // OpenAnim resumes it until frame 28, and so on. Reaching frame 140 makes the step 5,
        // which equals the array length and ends the animation.
        if (currentAnimBooster
            && currentAnimBooster.isPlaying()
            && currentAnimBooster.currentFrameNumber >= tabSteps[currentStep])
        {
            currentAnimBooster.pause();
            currentStep += 1;
            //Set step when booster finish to play anim so we can call Open main function
            if (currentStep >= tabSteps.Length)
            {
                Destroy(currentAnimBooster.gameObject);
                currentAnimBooster = null;
                StartCoroutine(OpenBoosterCoroutine(currentIdBooster));
            }
        }        
    }

    /// <summary>
    /// First Method release to begin booster animation
    /// </summary>
    /// <param name="idBooster"></param>
    public void LaunchBooster(int idBooster)
    {
        currentIdBooster = idBooster;

        // Ids are zero-based here: id 0 loads the clip named booster_01_baked.
        GameObject goData = Instantiate(Resources.Load<GameObject>("boosters/Data/booster_0" + (idBooster+1)+ "_baked"));

        // Parenting it under the first child with an identity local transform places the clip on
        // the button.
        goData.transform.parent = transform.GetChild(0);
        goData.transform.localPosition = Vector3.zero;
        goData.transform.localScale = Vector3.one;

        currentStep = 0;
        GoCardBack.SetActive(true);

        currentAnimBooster = goData.GetComponent<GAFBakedMovieClip>();

        SoundManager.Instance.AudioFx.PlayOneShot(AudioClipsBooster[currentStep]);
        oldAudioStep = currentStep;
        ToggleAll(false);
    }

    private void ToggleAll(bool isActive)
    {
        foreach (GameObject go in GoElements)
        {
            go.SetActive(isActive);
        }
    }

    /// <summary>
    /// Open booster from server and instantiate card by card.
    /// </summary>
    /// <returns></returns>
    public IEnumerator OpenBoosterCoroutine(int _idBooster)
    {
        // This list collects every card or scrap object shown, so that End can shrink and destroy
        // them.
        instances = new List<GameObject>();

        //Get Server result
        var task = PlayerDataManager.Instance.profileService.OpenBooster(_idBooster);
        yield return task.AsCouroutine();
        if (task.IsFaulted)
        {
            Debug.LogError(task.Exception);
            // On failure the card back is hidden and the end button shown, which brings back the
            // hidden elements.
            GoCardBack.SetActive(false);
            GoEnd.SetActive(true);
            yield break;
        }
        
        // The -1 records the booster that was just spent.
        PlayerDataManager.Instance.UpdateTrackingWalletItem("Booster open", "Booster Panel", -1, PlayerDataManager.e_TrackingItems.Boosters_bought);


        //Set position to put card when they are all draw
        Vector3[] tabPosTarget= new Vector3[4];
        // The four slots form a 2x2 grid around the centre. currentPosCard fills them in result
        // order, so the fourth result goes bottom right.
        tabPosTarget[0] = new Vector3(-150 ,250,0);
        tabPosTarget[1] = new Vector3(150, 250,0);
        tabPosTarget[2] = new Vector3(-150, -250, 0);
        tabPosTarget[3] = new Vector3(150, -250, 0);
        int currentPosCard = 0;

        foreach (var result in task.Result)
        {
            // From the fourth result on, the card back is hidden.
            if(currentPosCard == 3)
            {
                GoCardBack.SetActive(false);
            }

            GameObject goCardUi;

            //Case Meme is already in collection and has been sold
            if (result.Sold)
            {
                //Prefab to explain you get money
                GameObject goSellingResult = 
                    GameObject.Instantiate(Resources.Load<GameObject>("Prefab/Prefab - ToScraps"), transform);
                goCardUi = goSellingResult;
                goSellingResult.transform.localPosition = Vector3.zero;
                goSellingResult.transform.localScale = Vector3.one;
                ScrapTransformerView scraper = goSellingResult.GetComponent<ScrapTransformerView>();
                // The scrap view receives the drawn meme and whether it was upgraded, then shows
                // the price half a second later.
                scraper.RefreshCard(DataManager.Instance.Memes[result.CardDrawn],result.UpToBrown);
                yield return new WaitForSeconds(0.5f);
                scraper.LaunchScraper(result.SellingPrice);
                instances.Add(goSellingResult);
                //When card's price has been show we wait 1 second before display next card.
                yield return new WaitForSeconds(1.0f);
                //Scale down sold card
                goSellingResult.transform.DOScale(0.5f, 0.25f);
                PlayerDataManager.Instance.UpdateTrackingWalletCurrencies("Spam win", "Booster Panel", result.SellingPrice, PlayerDataManager.e_TrackingCurrencies.Spam_current);
                Debug.Log("Vendu pour la modique somme de : " + result.SellingPrice);
            }
            else
            {
                SoundManager.Instance.AudioFx.PlayOneShot(ClipUnwrap);
                Debug.Log("Recu la carte d'ID : " + result.CardDrawn + " => "+ DataManager.Instance.Memes[result.CardDrawn]);
                goCardUi = GameObject.Instantiate(prefabCard, transform);

                goCardUi.transform.localPosition = Vector3.zero;
                goCardUi.transform.localScale = Vector3.one*1.2f;
                CardUI cardUi = goCardUi.GetComponent<CardUI>();
                cardUi.Meme = DataManager.Instance.Memes[result.CardDrawn];
                if (result.UpToBrown)
                {
                    // The poopify effect plays over the card and is destroyed after 5 seconds.
                    // Meanwhile the card is shown as normal first, then refreshed as poop 2
                    // seconds later.
                    GameObject go = Instantiate(Resources.Load<GameObject>("poopify/Data/poopify_500x500_baked"));

                    go.transform.parent = transform.GetChild(0);
                    go.transform.localPosition = Vector3.zero;
                    go.transform.localScale = Vector3.one;
					Destroy(go, 5f);
					cardUi.Refresh(cardUi);
					yield return new WaitForSeconds(2.0f);
                    cardUi.IsPoop = result.UpToBrown;
                    cardUi.Refresh(cardUi);
                    yield return new WaitForSeconds(2.0f);
                }
                else
                {
				    cardUi.Refresh(cardUi);
				    yield return new WaitForSeconds(0.5f);
                }
				// The argument is 1 when the card was not yet in the collection and 2 otherwise.
				// This is checked before player data is refreshed. The id is padded to three
				// digits, so 7 becomes card_007.
				PlayerDataManager.Instance.EventCollectedItem("card_" + result.CardDrawn.ToString("000"), !PlayerDataManager.Instance.PlayerData.Collection.ContainsKey(result.CardDrawn) ? 1 : 2);

                instances.Add(goCardUi);
                //Scale up the new card
                goCardUi.transform.DOScale(1.1f, 0.25f);
            }
            // Rarity minus one selects the clip, so rarity values are treated as starting at 1.
            // This runs for both sold and kept cards.
            SoundManager.Instance.AudioFx.PlayOneShot(ClipGetCards[(int)DataManager.Instance.Memes[result.CardDrawn].Rarity - 1]);
            //They appear one by one in a preset position
            goCardUi.transform.DOLocalMove(tabPosTarget[currentPosCard], 0.25f);
            currentPosCard++;
            yield return new WaitForSeconds(0.5f);
        }
		
		//3 chances in 100 to get an avatar
		if (UnityEngine.Random.Range(0,100) < 3)
		{
            List<int> remains = new List<int>() { 1, 2, 3, 4, 5, 6, 7, 8, 9, 10 };
            // Removing 10 leaves avatars 1 to 9 as candidates.
            remains.Remove(10);
			//Remove avatar already unlocked
			foreach(int i in PlayerDataManager.Instance.ListAvatarUnlocked)
			{
				remains.Remove(i);
			}

            //If all unlocked don't display popup
            if (remains.Count > 0) 
            {
                int IdSelected = remains[UnityEngine.Random.Range(0, remains.Count)];

                if (ImgAvatarUnlocked)
                {
                    ImgAvatarUnlocked.transform.parent.gameObject.SetActive(true);
                    // Avatar ids start at 1, so id 1 uses SpsAvatars[0].
                    ImgAvatarUnlocked.sprite = SpsAvatars[IdSelected - 1];
                    ImgAvatarUnlocked.transform.parent.DOScale(1f, 0.25f);
                }

                PlayerDataManager.Instance.ListAvatarUnlocked.Add(IdSelected);
                // The updated unlock list is saved under the ListAvatarUnlocked key so it
                // persists.
                ES2.Save(PlayerDataManager.Instance.ListAvatarUnlocked, "ListAvatarUnlocked");
            }

        }
		

		yield return new WaitForSeconds(0.5f);

        // Player data is refreshed before GoEnd appears, so values shown afterwards reflect the
        // opened booster.
        yield return PlayerDataManager.Instance.RefreshPlayerData();
		GoEnd.SetActive(true);
    }

    public void End()
    {
        foreach (GameObject item in instances)
        {
            item.transform.DOScale(0f, 1f).SetEase(Ease.InBounce).OnComplete(() => {
                // Each item is destroyed one second after its shrink tween completes.
                Destroy(item,1);
            });
        }
        ImgAvatarUnlocked.transform.parent.DOScale(0f, 1f).SetEase(Ease.InBounce);
        // The one-second delay matches the one-second shrink tweens above.
        Invoke("ReOk", 1);
    }

    public void ReOk()
    {
        // This hides the avatar popup and brings back the elements that LaunchBooster hid.
        ImgAvatarUnlocked.transform.parent.gameObject.SetActive(false);
        ToggleAll(true);
        GoEnd.SetActive(false);
    }
}
