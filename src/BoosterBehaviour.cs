/*
 * A draggable booster ticket. OnEnable shows the owned count of IdBooster, or dims the button to
 * half alpha and hides the ticket when none is owned. OnDrag makes the ticket follow the pointer
 * and previews the count after one is used. OnDrop tweens the ticket either onto the
 * ButtonOpenBooster, which launches the booster, or back to its parent, which restores the count.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class BoosterBehaviour : MonoBehaviour
{
    public int IdBooster;
    public Image ImgDrag;
    public Image ImgButton;
    public ButtonOpenBooster ButtonOpenBooster;
    public GameObject GoTicket;
    public TextMeshProUGUI TextBoosterQty;

    Transform TrDragTarget;

    public void OnEnable()
    {
        if (PlayerDataManager.Instance.PlayerData != null && 
            PlayerDataManager.Instance.PlayerData.Boosters.ContainsKey(IdBooster) &&
            PlayerDataManager.Instance.PlayerData.Boosters[IdBooster] > 0)
        {
            GoTicket.SetActive(true);
            TextBoosterQty.text = PlayerDataManager.Instance.PlayerData.Boosters[IdBooster].ToString();
            ImgButton.color = Color.white;
        }
        else
        {
            ImgButton.color = new Color(1, 1, 1, 0.5f);
            GoTicket.SetActive(false);
        }
    }

    /// <summary>
    /// Drag and drop methods
    /// </summary>
    public void OnDrag()
    {
        // A hidden ticket means no booster is owned, so dragging does nothing.
        if (!GoTicket.activeSelf)
        {
            return;
        }
        ImgDrag.color = Color.white;
        // This only previews the count; the real count is not changed here.
        TextBoosterQty.text = (PlayerDataManager.Instance.PlayerData.Boosters[IdBooster] - 1).ToString();
        //Mouse position with Z at camera Z position
        Vector3 mousePos = new Vector3(
            Input.mousePosition.x,
            Input.mousePosition.y,
            Camera.main.WorldToScreenPoint(transform.position).z
            );
        //Convert mouse position to world position
        Vector3 objPosition = Camera.main.ScreenToWorldPoint(mousePos);
        transform.position = objPosition;
    }

    public void OnDrop()
    {
        if (!GoTicket.activeSelf)
        {
            return;
        }
        // A drop more than 25 units above the slot counts as a drop on the open button; anything
        // lower snaps back.
        if(transform.position.y > transform.parent.position.y + 25)
        {
            TrDragTarget = ButtonOpenBooster.gameObject.transform;
        }
        else
        {
            TrDragTarget = transform.parent;
        }
        transform.DOMove(TrDragTarget.position, 0.1f).OnComplete(() => {
            if(TrDragTarget == ButtonOpenBooster.transform)
            {
                // After the tween has reached the button, the ticket is put back at its slot
                // origin.
                transform.localPosition = Vector3.zero;
                ButtonOpenBooster.LaunchBooster(IdBooster);
            }
            else
            {
                // Re-running OnEnable restores the displayed count that OnDrag had lowered by one.
                OnEnable();
            }

            ImgDrag.color = Color.clear;
        });
    }
}
