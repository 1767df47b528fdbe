/*
 * Rewrites a card's text every frame from its data plus its current damage and health. It needs a
 * Text and a CardTempScript on the same object.
 */
using UnityEngine;
using UnityEngine.UI;

public class CardDescribeText : MonoBehaviour
{
    private Text textArea;
    private CardTempScript card;

    private void Awake()
    {
        textArea = GetComponent<Text>();
        card = GetComponent<CardTempScript>();

    }

    private void Update()
    {
        textArea.text = card.card.name;
        textArea.text += "\n\n" + card.card.Type;
        textArea.text += "\n" + card.card.Description;
        // The "00" format pads to two digits, so 5 ATK shows as "05"; values above 99 keep all
        // their digits.
        textArea.text += "\n\n" + card.dmg.ToString("00") + " ATK / " + card.hp.ToString("00") + " HP";
    }
}
