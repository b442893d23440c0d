/*
 * On Start, initializes Unity Ads and checks every half second until the banner placement is
 * ready, then shows the banner.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Advertisements;
public class BannerAds : MonoBehaviour {
    public bool testMode;

    public const string gameID = "YOUR_GAME_ID";
    public string placementId = "banner";
    void Start() {
        Advertisement.Initialize(gameID, testMode);
        StartCoroutine(ShowBannerWhenReady());
    }

    IEnumerator ShowBannerWhenReady() {
        // Polling IsReady keeps Show from being called before content for placementId has loaded.
        while (!Advertisement.IsReady(placementId)) {
            yield return new WaitForSeconds(0.5f);
        }
        Advertisement.Banner.Show(placementId);
    }

    private void AdFinished(ShowResult result) {
        if (result == ShowResult.Finished) {
            Debug.Log("Add results shown!");
        }
    }
}
