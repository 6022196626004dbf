/*
 * Keeps one persistent ad and analytics object: on first run it stores scene index 1 as the
 * default choice, starts the FancyMob SDK, and two seconds after Start loads the scene whose build
 * index is saved in PlayerPrefs. For rewards, GameShowReward remembers an event name and shows
 * rewarded slot 0; the SDK's completion callback broadcasts that name through Messenger only when
 * the reward succeeded. The other show and hide methods first ask FancyMob whether the ad type is
 * available and only log when it is not. Level start, finish and failure are reported to Umeng,
 * and failure is also reported to FancyMob.
 */
using System.Collections;
using System.Collections.Generic;
using Fancy.Mob;
using Fancy.Mob.Internal;
using Fancy.Mob.Internal.Ads;
using UnityEngine;
using UnityEngine.SceneManagement;

public class AdsManager : MonoBehaviour
{
    public static AdsManager Instance = null;

    private string event_reward;

    void Awake()
    {
        // Writes the default only when the key is absent, so a scene choice saved in an earlier
        // session is kept.
        if (PlayerPrefs.HasKey(DataEvents.Data_Select_Scene_id) == false)
        {
            PlayerPrefs.SetInt(DataEvents.Data_Select_Scene_id, 1);
        }
        // 单例模式,避免场景中存在多个实例
        if (Instance == null)
        {
            Instance = this;
            DontDestroyOnLoad(this.gameObject);
        }
        // 注意，该方法会触发初始化事件
        FancyMob.Init(OnFancyMobInitialized);
    }

    void Start()
    {
        // 类加载后加载场景
        this.StartCoroutine(this.OnOpenScene(2f));
    }

    IEnumerator OnOpenScene(float time)
    {
        yield return new WaitForSeconds(time);
        // The stored int is used as a build index, so it must match the scene order in the build
        // settings.
        SceneManager.LoadScene(PlayerPrefs.GetInt(DataEvents.Data_Select_Scene_id));
    }

    public void GameShowReward(string event_str)
    {
        // Only one pending reward name is held; a second call before the first video completes
        // replaces it, and the first reward is then broadcast under the new name.
        event_reward = event_str;
        UI_ShowRewardedVideo();
    }

    /// <summary>
    /// 激励视频和应用宝
    /// </summary>
    public void UI_ShowRewardedVideo()
    {
        if (FancyMob.IsRewardedVdieoAdAvailable(0))
        {
            // 0 表示 激励视频
            FancyMob.ShowRewardedVideoAd(0, OnRewardedVideoComplete);
        }
        else
        {
            Debug.Log("广告不可用");
            // Of all the ad types here, only the rewarded path tells the player through the UI
            // that no ad is ready.
            MainPanel.Instace.OnSendTipBoxUI("广告未加载");
        }
    }

    /// <summary>
    /// 插屏
    /// </summary>
    public void UI_ShowIntersitial()
    {
        if (FancyMob.IsInterstitialAdAvailable())
        {
            FancyMob.ShowInterstitialAd();
        }
        else
        {
            Debug.Log("广告不可用");
        }
    }

    /// <summary>
    /// 全屏视频
    /// </summary>
    public void UI_ShowFullscreenVideo()
    {
        if (FancyMob.IsFullscreenVideoAdAvailable())
        {
            FancyMob.ShowFullscreenVideoAd();
        }
        else
        {
            Debug.Log("广告不可用");
        }
    }

    /// <summary>
    /// 横幅
    /// </summary>
    public void UI_ShowBanner()
    {
        if (FancyMob.IsBannerAdAvailable())
        {
            FancyMob.ShowBannerAd(true);
        }
        else
        {
            Debug.Log("广告不可用");
        }
    }

    /// <summary>
    /// 横幅
    /// </summary>
    public void UI_HideBanner()
    {
        if (FancyMob.IsBannerAdAvailable())
        {
            // Hiding is also guarded by the availability check, so HideBannerAd is only called
            // while FancyMob reports a banner available.
            FancyMob.HideBannerAd();
        }
        else
        {
            Debug.Log("广告不可用");
        }
    }

    /// <summary>
    /// 开屏
    /// </summary>
    public void UI_ShowSplash()
    {
        if (FancyMob.IsSplashAdAvailable())
        {
            FancyMob.ShowSplashAd(null);
        }
        else
        {
            Debug.Log("广告不可用");
        }
    }

    /// <summary>
    /// 发送统计事件
    /// </summary>
    public void UI_SendTestEvent()
    {
        if (FancyMob.IsAnalyticsEnabled())
        {
            FancyMob.TrackCustomEvent("test_event");
        }
        else
        {
            Debug.Log("统计不可用");
        }
    }

    public void Game_SendTestEvent(string test_event)
    {
        if (FancyMob.IsAnalyticsEnabled())
        {
            // This overload always sends the fixed second argument "eventss" alongside the given
            // event name.
            FancyMob.TrackCustomEvent(test_event,"eventss");

        }
        else
        {
            Debug.Log("统计不可用=======");
        }
    }

    public void Game_SendTestEvent(string test_event, string ent)
    {
        if (FancyMob.IsAnalyticsEnabled())
        {
            Debug.Log("<color=red>统计事件=========1============</color>"+test_event);
            FancyMob.TrackCustomEvent(test_event, ent);
        }
        else
        {
            Debug.Log("统计不可用=======");
        }
    }

    void OnRewardedVideoComplete(bool success)
    {
        Debug.Log("[激励]广告完成，领取奖励结果: " + success);
        // A failed or skipped video broadcasts nothing, so listeners for event_reward only ever
        // see successful rewards.
        if (success)
        {
            Messenger.Broadcast(event_reward);
        }
    }
    /** config */

    void CheckServerConfig()
    {
        this.StartCoroutine(
            AdsServerConfig.CheckServerConfig(OnServerConfigResponse)
        );
    }

    void OnServerConfigResponse(ConfigResponse response)
    {

        if (response != null)
        {
            string json = JsonUtility.ToJson(response);
        }
    }

    void OnFancyMobInitialized()
    {
        // The config request starts before the ads-enabled check, so it runs whether or not the ad
        // service is on.
        CheckServerConfig();

        // 广告是否开启，这个在联系作者的时候会告知打开
        if (FancyMob.IsAdsServiceEnabled())
        {
            return;
        }
        else
        {
            Debug.LogWarning("广告服务未开启");
        }
    }

    /// <summary>
    /// 统计
    /// </summary>
    /// <param name="level"></param>
    public void OnGameStarted(string level)
    {
        var param = new Dictionary<string, object>();
        param["game_level"] = level;
        // Start and finish share the event id "um_plus_game_level"; only game_status tells them
        // apart, "0" for start and "1" for a normal finish.
        param["game_status"] = "0";
        // 加载游戏|玩游戏|game_new_play
        Umeng.Analytics.EventObject("um_plus_game_level", param);
    }
    /// <summary>
    /// 统计游戏正常结束
    /// </summary>
    public void OnGameFinished(string level)
    {
        var param = new Dictionary<string, object>();
        param["game_level"] = level;
        param["game_status"] = "1";
        Umeng.Analytics.EventObject("um_plus_game_level", param);
    }
    /// <summary>
    /// 游戏失败
    /// </summary>
    public void OnGameFailed(string level)
    {
        FancyMob.OnGameFailed(level, "");
        Umeng.GA.FailLevel(level);
    }
}
