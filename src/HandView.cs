/*
 * Lays out this object's child cards as a fan and sets the owner's avatar hand sprite from the
 * card count. For player 0 it also switches between a resting pose and a zoomed pose: a click
 * zooms, Reset unzooms, and ResetPosition snaps to a third pose. SetCurrentTarget toggles which
 * card is the target, then re-lays out the hand.
 */
using DG.Tweening;
using UnityEngine;

public class HandView : MonoBehaviour
{
    public int ownerID;
    /// <summary>
    /// Indexed by the clamped child count, 0 to 5.
    /// </summary>
    public Sprite[] possibleHandSprites = new Sprite[5];
    public SpriteRenderer Spr_enemyHand;
    public int currentTarget = -1;
    public float xDist = 2f;
    public float yDist = 2f;
    public float zRot = -20f;

    private Collider m_collider;
    private bool isZoomed;

    void Awake()
    {
        m_collider = GetComponent<Collider>();
    }

    public void UpdateView()
    {
        int nbSprites = transform.childCount;
        // childCount is never negative, so the clamp always applies, and a hand of more than five
        // shows the five-card sprite.
        if (nbSprites >= 0)
            nbSprites = Mathf.Clamp(nbSprites, 0, 5);

        RoundManager.Instance.players[ownerID].AvatarBehaviour.SpRendCards.sprite = possibleHandSprites[nbSprites];

        // The opponent's hand only gets its sprite; no layout runs.
        if (ownerID == 1)
            return;

        if (isZoomed)
        {
            m_collider.enabled = false;
            transform.DOLocalMove(new Vector3(0f, -8f, transform.localPosition.z), .25f);
            transform.DOScale(new Vector3(.4f, .4f, 1), .25f);
            xDist = 4f;
        }
        else
        {
            m_collider.enabled = true;
            transform.DOLocalMove(new Vector3(2.75f, -8.5f, transform.localPosition.z), .25f);
            transform.DOScale(new Vector3(.3125f, .3125f, 1), .25f);
            xDist = 2f;
        }


        for (int i = 0; i < transform.childCount; i++)
        {
            Transform child = transform.GetChild(i);
            // Uses integer division around the centre. With 3 cards and xDist 2: x is -2, 0, 2; y
            // is -2, -1, -2 (the centre card drops 1 extra); rotation is 20, 0, -20. With 4 cards
            // the offsets shift by half a step, giving x of -3, -1, 1, 3.
            float xpos = (i - nbSprites / 2) * xDist + (nbSprites % 2 != 0 ? 0 : xDist / 2);
            float ypos = -Mathf.Abs((i - nbSprites / 2) * yDist + (nbSprites % 2 != 0 ? 0 : yDist / 2)) - (xpos != 0 ? 0 : 1);
            float zrot = (i - nbSprites / 2) * zRot + (nbSprites % 2 != 0 ? 0 : zRot / 2);
            // z rises 0.1 per card, and each card gets its own "Card i" sorting layer so later
            // cards draw on top.
            child.DOLocalMove(new Vector3(xpos, ypos, (i * 0.1f)), .25f);
            child.DOLocalRotate(new Vector3(0, 0, zrot), .25f);
            child.DOScale(Vector3.one, .25f);
            child.GetComponent<CardView>().ChangeSpriteLayer("Card " + i);
        }
    }

    public void OnMouseDown()
    {
        if (RoundManager.Instance.currentPhase == RoundManager.e_GamePhase.FIRST_BLOOD || RoundManager.Instance.GameIsFinished)
            return;

        isZoomed = true;
        UpdateView();
    }

    public void Reset()
    {
        isZoomed = false;

        UpdateView();
    }

    public void ResetPosition()
    {
        if (RoundManager.Instance.currentPhase == RoundManager.e_GamePhase.FIRST_BLOOD)
            return;

        m_collider.enabled = true;
        transform.localPosition = new Vector3(0f, -9f, transform.localPosition.z);
        transform.localScale = new Vector3(.43f, .43f, 1);
        xDist /= 2f;

        UpdateView();
    }

    public void SetCurrentTarget(GameObject _target)
    {
        int targetIndex = -1;
        for (int i = 0; i < transform.childCount; i++)
        {
            Transform child = transform.GetChild(i);
            if (child.gameObject == _target)
            {
                targetIndex = i;
                // Picking the current target again clears it to -1. A GameObject that isn't a
                // child leaves currentTarget unchanged.
                if (targetIndex != currentTarget)
                    currentTarget = i;

                else
                    currentTarget = -1;

                break;
            }
        }

        UpdateView();
    }
}
