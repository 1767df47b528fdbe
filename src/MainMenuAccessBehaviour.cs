/*
 * Shows the new-wheel indicator when the player has a wheel available or any boosters, and waits
 * until player data is initialized before the first check.
 */
using System.Collections.Generic;
using UnityEngine;

public class MainMenuAccessBehaviour : MonoBehaviour
{
    //===============================
    //            PUBLIC
    //===============================
    public GameObject GoNewWheel;

    //===============================
    //            PRIVATE
    //===============================
    private bool isInit;

    private void OnEnable()
    {
        if(!isInit)
        {
            return;
        }


        // Booster counts are summed across all entries, so {1:0, 5:2} gives 2 and shows the
        // indicator.
        int boostersNb = 0;
        foreach (KeyValuePair<int, int> booster in PlayerDataManager.Instance.PlayerData.Boosters)
        {
            boostersNb += booster.Value;
        }

        GoNewWheel.SetActive(PlayerDataManager.Instance.PlayerData.TrollWheelAvailable > 0 || boostersNb > 0);
    }

    private void Update()
    {
        // Runs the check once when the data becomes ready, and after that each re-enable refreshes
        // it.
        if(!isInit && PlayerDataManager.Instance.isInit)
        {
            isInit = true;
            OnEnable();
        }
    }
}
