/*
 * Copies the sprite of a chosen entry into the selected image and hides that entry among the
 * choices.
 */
using UnityEngine;
using UnityEngine.UI;

public class CustomDropDown : MonoBehaviour {
    public Image ImgDropDown;
    public Image ImgSelected;
    public Image[] ImgChoices;
    public int currentElementIndex;

    private void Awake()
    {
        SelectElement(currentElementIndex);
    }

    public void SelectElement(int i)
    {
        // The old entry is shown before the new one is hidden, so the chosen entry stays hidden
        // even when i equals the current index, as in Awake.
        ImgChoices[currentElementIndex].gameObject.SetActive(true);
        ImgChoices[i].gameObject.SetActive(false);
        ImgSelected.sprite = ImgChoices[i].sprite;
        currentElementIndex = i;
    }
}
