/*
 * Offers gold earned while offline. OnShown computes the amount from the saved offline time and
 * listens for the ad reward. Collecting pays the amount once, and a finished ad pays double, so
 * 300 becomes 600. Both paths pay through MainPanel and return to the main screen. Both then save
 * now as the new offline time, so the same span is not paid again, and open the update panel if
 * one is pending and not yet shown.
 */
using FairyGUI;
using UnityEngine;

/// <summary>
/// 离线收益
/// </summary>
public class OfflinePanel : BasePanel
{
    /// <summary>
    /// Amount computed in OnShown and read by both payment paths.
    /// </summary>
    int _gold;
    public OfflinePanel(string packageName, UIPanelType uiPanelType, UIManager uiManager) : base(packageName, uiPanelType, uiManager)
    {
    }

    protected override void OnInitPannel()
    {
        contentPane.GetChild("btn_ads").onClick.Add(() =>
        {
            AdsManager.Instance.GameShowReward(AdsEvents.Ads_offline_reward);
        });
        contentPane.GetChild("btn_get").onClick.Add(() =>
        {
            MainPanel.Instace.OnChangeGold(_gold);
            ToOtherPanel(UIPanelType.MainPanel);
            PlayerPrefs.SetString(DataEvents.Data_player_offline_time, TimeManger.OnAtGameTime().ToString());
            if (!CheckUpdataApp.Instance.isOpenUpdateUI && CheckUpdataApp.Instance.isUpdateApp)
            {
                CheckUpdataApp.Instance.isOpenUpdateUI = true;
                ToOtherPanel(UIPanelType.UpdatePanel);
            }
        });
    }
    private void OnAdsFinish()
    {

        MainPanel.Instace.OnChangeGold(_gold * 2);
        ToOtherPanel(UIPanelType.MainPanel);
        PlayerPrefs.SetString(DataEvents.Data_player_offline_time, TimeManger.OnAtGameTime().ToString());
        if (!CheckUpdataApp.Instance.isOpenUpdateUI && CheckUpdataApp.Instance.isUpdateApp)
        {
            CheckUpdataApp.Instance.isOpenUpdateUI = true;
            ToOtherPanel(UIPanelType.UpdatePanel);
        }
    }
    protected override void OnHide()
    {
        Messenger.RemoveListener(AdsEvents.Ads_offline_reward, OnAdsFinish);
    }
    protected override void OnShown()
    {
        // Added on each show and removed on hide, so a disposed panel pays no reward.
        Messenger.AddListener(AdsEvents.Ads_offline_reward, OnAdsFinish);
        _gold = TimeManger.OnGetOfflineMoney(PlayerPrefs.GetString(DataEvents.Data_player_offline_time));
        contentPane.GetChild("txt_gold").text = _gold.ToString();
    }
}
