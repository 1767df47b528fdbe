/*
 * Displays one leaderboard row. Each property setter stores its value and immediately pushes it to
 * the matching UI element, so assigning a property is how the row refreshes. Country picks a flag
 * sprite from Resources, and Status shows at most one of the Buttons objects.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class LeaderBoardElement : MonoBehaviour
{
    /// <summary>
    /// Values 0 to 2 double as indexes into Buttons, and NONE is the one value that turns on no
    /// button.
    /// </summary>
    public enum e_PlayerStatus
    {
        UNKNOW = 0,
        CONNECTED = 1,
        AWAY = 2,
        NONE = 3,
    };

    //=============================
    //          PUBLIC
    //=============================
    public TextMeshProUGUI TMP_Rank;
    public TextMeshProUGUI TMP_Pseudo;
    public TextMeshProUGUI TMP_FIP;
    public Image ImgCountry;
    public GameObject[] Buttons;

	public string UserID = string.Empty;

	//=============================
	//          PRIVATE
	//=============================
    private int rankValue;
    private string pseudo;
    private int fip_Value;
    private string country;
    private e_PlayerStatus status;


    //=============================
    //          PROPERTY
    //=============================
    public int RankValue
    {
        get { return rankValue; }
        set 
        {
            rankValue = value;
            TMP_Rank.text = rankValue.ToString();
        }
    }

    public string Pseudo
    {
        get { return pseudo; }
        set 
        { 
            pseudo = value;
            TMP_Pseudo.text = pseudo;
        }
    }

    public int FIP_Value
    {
        get { return fip_Value; }
        set 
        { 
            fip_Value = value;
            TMP_FIP.text = fip_Value.ToString();
        }
    }

    public string Country
    {
        get { return country; }
        set 
        { 
            country = value;
            // A null country falls back to the flags_png/nl sprite, while any other string is
            // appended to the flags_png/ path as is.
            if (country != null)
                ImgCountry.sprite = Resources.Load<Sprite>("flags_png/" + country);
            else
                ImgCountry.sprite = Resources.Load<Sprite>("flags_png/nl");
        }
    }

    public e_PlayerStatus Status
    {
        get { return status; }
        set 
        { 
            status = value;

            // Every button is switched off first so that only the one for the new status stays
            // active. For example, AWAY turns on Buttons[2] alone.
            foreach (GameObject btn in Buttons)
                btn.SetActive(false);

            if (status != e_PlayerStatus.NONE)
                Buttons[(int)value].SetActive(true);
        }
    }
}
