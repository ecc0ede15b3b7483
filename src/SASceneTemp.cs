/*
 * Runs between play and the lobby. For Antenna and Blackout maps it counts plays and shows an
 * interstitial once the count reaches the configured threshold, then completes the loading bar and
 * loads SceneLobby.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class SASceneTemp : MonoBehaviour
{
    private bool m_IsEndAd = true;
    private bool m_IsNextSceneStarted = false;
	private IEnumerator Start()
    {
        yield return null;
        
        // Other map types keep 0 and skip both counting and ads.
        int nAdsCount = 0;
        switch(GSingletonMono<SAPlayManager>.Inst.csvMap.type.value)
        {
        case SACSVMap.E_TYPE.Antenna:
            nAdsCount = (int)GSingleton<SACSVManager>.Inst.config.GetData(SACSVConfig.E_TYPE.TEAM_BATTLE_ADS_COUNT);
            break;
        case SACSVMap.E_TYPE.Blackout:
            nAdsCount = (int)GSingleton<SACSVManager>.Inst.config.GetData(SACSVConfig.E_TYPE.BLACKOUT_ADS_COUNT);
            break;
        }
        if(0 != nAdsCount)
        {
            GSingletonMono<SAUserManager>.Inst.IncreasePlayCount(GSingletonMono<SAPlayManager>.Inst.csvMap.type.value);
            // m_IsEndAd turns false only if the ad actually opens; for a threshold of 3 that
            // happens on the third counted play.
            if(GSingletonMono<SAUserManager>.Inst.GetPlayCount(GSingletonMono<SAPlayManager>.Inst.csvMap.type.value) >= nAdsCount
               && true == GSingletonMono<GAdmobManager>.Inst.ShowInterstitial(OnAdsWatchEnd))
            {
                m_IsEndAd = false;
            }
        }

        yield return StartCoroutine(OnNextScene());
	}

    private IEnumerator OnNextScene()
    {
        while(false == m_IsEndAd) yield return null;

        // Only the first OnNextScene to get past the ad wait loads the lobby.
        if(true == m_IsNextSceneStarted) yield break;
        m_IsNextSceneStarted = true;

        GSingletonMono<GUIManager>.Inst.Get<SAUISceneLoading>().SetLoadingState(1.0f);
        while(false == GSingletonMono<GUIManager>.Inst.Get<SAUISceneLoading>().completeLoading)
            yield return null;

        GSingletonPun<GPhotonManager>.Inst.LoadLevel("SceneLobby");
    }

    private void OnAdsWatchEnd(bool error)
    {
        // The count is reset only after a successful ad, so a failed one is tried again on the
        // next play.
        if(false == error)
            GSingletonMono<SAUserManager>.Inst.ResetPlayCount(GSingletonMono<SAPlayManager>.Inst.csvMap.type.value);
        m_IsEndAd = true;
        // This starts a second OnNextScene while the one from Start is still waiting. Only the
        // first to pass the wait loads SceneLobby.
        StartCoroutine(OnNextScene());
    }
}
