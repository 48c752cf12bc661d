/*
 * Wraps Unity Ads calls for plain and rewarded videos, and turns finished rewarded views into
 * coins. ShowRewardedAd1 and ShowRewardedAd2 show the "rewardedVideo" placement when it is ready
 * and the default placement otherwise, with the same result callback either way. They then hide
 * their screen's ad button at once, whatever the result. Only a Finished result pays:
 * HandleShowResult1 adds a flat 100 coins, and HandleShowResult2 adds the run's coins again.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Advertisements;

public class Ads : MonoBehaviour
{
    /// <summary>
    /// Every Awake overwrites this, so the last Ads component to wake is the one other code
    /// reaches.
    /// </summary>
    public static Ads instance;

    void Awake()
    {
        instance = this;
    }

    public void ShowAd()
    {
        if (Advertisement.IsReady())
        {
            Advertisement.Show();
        }
    }

    /// <summary>
    /// Checks only the rewarded placement, not the default one that ShowAd uses.
    /// </summary>
    public bool IsReady{get{return Advertisement.IsReady("rewardedVideo");}}

    public void ShowRewardedAd1()
    {
        if (Advertisement.IsReady("rewardedVideo"))
        {
            var options = new ShowOptions { resultCallback = HandleShowResult1 };
            Advertisement.Show("rewardedVideo", options);
        }
        else
        {
            var options = new ShowOptions { resultCallback = HandleShowResult1 };
            Advertisement.Show(options);
        }
        TitleScreen.instance.AdButton.gameObject.SetActive(false);
    }

    public void ShowRewardedAd2()
    {
        if (Advertisement.IsReady("rewardedVideo"))
        {
            var options = new ShowOptions { resultCallback = HandleShowResult2 };
            Advertisement.Show("rewardedVideo", options);
        }
        else
        {
            var options = new ShowOptions { resultCallback = HandleShowResult2 };
            Advertisement.Show(options);
        }
        ResultPanel.instance.AdButton.gameObject.SetActive(false);
    }

    private void HandleShowResult1(ShowResult result)
    {
        switch (result)
        {
            case ShowResult.Finished:
                Debug.Log("The ad was successfully shown.1");
                SaveData.coin+=100;
                break;
            case ShowResult.Skipped:
                Debug.Log("The ad was skipped before reaching the end.1");
                break;
            case ShowResult.Failed:
                Debug.LogError("The ad failed to be shown.1");
                break;
        }
    }

     private void HandleShowResult2(ShowResult result)
    {
        switch (result)
        {
            case ShowResult.Finished:
                Debug.Log("The ad was successfully shown.2");
                SaveData.coin+=GameData.thisCoin;
                // Shows twice the run's coins; with thisCoin 15, SaveData.coin gains 15 and the
                // label reads 30.
                ResultPanel.instance.resCoin.text=(GameData.thisCoin*2).ToString();
                break;
            case ShowResult.Skipped:
                Debug.Log("The ad was skipped before reaching the end.2");
                break;
            case ShowResult.Failed:
                Debug.LogError("The ad failed to be shown.2");
                break;
        }
    }
}
