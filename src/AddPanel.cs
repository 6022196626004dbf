/*
 * Offers gold for watching a rewarded ad, limited by a cooldown saved in PlayerPrefs. OnShown
 * turns the saved expiry into time left, OnUpdate counts it down and unlocks the ad button, and
 * the ad's reward message reaches OnFinish. OnFinish saves a new expiry, pays the current level's
 * success gold through MainPanel and returns to the main screen.
 */
using FairyGUI;
using UnityEngine;

/// <summary>
/// 获取金币
/// </summary>
public class AddPanel : BasePanel
{
    int addGold;
    double add_time;
    private GButton btn_ads;
    public AddPanel(string packageName, UIPanelType uiPanelType, UIManager uiManager) : base(packageName, uiPanelType, uiManager)
    {
    }

    protected override void OnInitPannel()
    {
        contentPane.GetChild("btn_back").onClick.Add(() =>
        {
            ToOtherPanel(UIPanelType.MainPanel);
        });
        btn_ads = contentPane.GetChild("btn_ads").asButton;
        btn_ads.onClick.Add(() =>
        {
            AdsManager.Instance.GameShowReward(AdsEvents.Ads_addgold_reward);
        });
    }

    protected override void OnShown()
    {
        // Added on each show and removed on hide, so a disposed panel pays no reward.
        Messenger.AddListener(AdsEvents.Ads_addgold_reward, OnFinish);
        // Time left is the saved expiry minus now: an expiry of 1000 and a now of 970 gives 30.
        // The default "0" gives a negative value, so the button opens at once.
        add_time = double.Parse(PlayerPrefs.GetString(DataEvents.Data_add_gold_time, "0")) - TimeManger.GetTimeStamp();
        addGold = DataManager.LeveLBases_cfg[PlayerPrefs.GetInt(DataEvents.Data_game_level)].SuccessGold;
        contentPane.GetChild("txt_gold").text = addGold.ToString();
    }
    protected override void OnUpdate()
    {
        add_time -= Time.deltaTime;
        if (add_time <= 0)
        {
            btn_ads.enabled = true;
        btn_ads.title = "看视频领取奖励";
        }
        else
        {
            btn_ads.enabled = false;
        btn_ads.title = ((int)add_time).ToString();
        }

    }
    protected override void OnHide()
    {
        Messenger.RemoveListener(AdsEvents.Ads_addgold_reward, OnFinish);
    }
    void OnFinish()
    {
        add_time = TimeManger.GetTimeStamp() + 120;
        PlayerPrefs.SetString(DataEvents.Data_add_gold_time, add_time.ToString());
        MainPanel.Instace.OnChangeGold(addGold);
        ToOtherPanel(UIPanelType.MainPanel);
    }

}
