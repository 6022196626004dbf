/*
 * Offers a revive on a countdown of about five seconds. Finishing the rewarded ad restores the
 * player to 60 percent of full health and returns to the match. If the timer runs out, the results
 * panel opens instead. The ad listener is added on each show and removed on hide.
 */
using FairyGUI;
using UnityEngine;

public class GameFuHuoPanel : BasePanel
{
    private GButton btn_fuhuo;
    public float fuhuo_time;
    bool isadsShow;
    GProgressBar bar;
    public GameFuHuoPanel(string packageName, UIPanelType uiPanelType, UIManager uiManager) : base(packageName, uiPanelType, uiManager)
    {
    }


    protected override void OnInitPannel()
    {
        bar = contentPane.GetChild("bar").asProgress;
        btn_fuhuo = contentPane.GetChild("btn_fuhuo").asButton;
        // Pressing revive pauses the countdown while the ad runs.
        btn_fuhuo.onClick.Add(() =>
          {
              Debug.Log("复活了 ");
              isadsShow = true;
              AdsManager.Instance.GameShowReward(AdsEvents.Ads_game_fuhuo);
          });
    }

    protected override void OnHide()
    {
        if (Messenger.eventTable[AdsEvents.Ads_game_fuhuo] != null)
        {
            Messenger.RemoveListener(AdsEvents.Ads_game_fuhuo, OnFinish);
        }
        fuhuo_time = 5.2f;
        isadsShow = false;
    }

    private void OnFinish()
    {
        ToCloseSelfUI();
        GameManager.Instance.currentUiManager.IsGameUIManager = true;
        // Example: a full total of 500 gives back 300 health.
        PlayerManager.Instance.Player.GetComponent<TuoLuoItem>().blood = DataManager.OnGetBloodTotal() * 0.6f;
        Debug.Log("复活======" + PlayerManager.Instance.Player.GetComponent<TuoLuoItem>().blood);
        GameFirePanel.Instace.OnChangeBlood();
    }

    protected override void OnShown()
    {
        // Added on each show, as OnHide removes it.
        Messenger.AddListener(AdsEvents.Ads_game_fuhuo, OnFinish);
        fuhuo_time = 5.2f;
        isadsShow = false;
        AdsManager.Instance.OnGameFinished(PlayerPrefs.GetInt(DataEvents.Data_game_level).ToString());
    }

    protected override void OnUpdate()
    {
        if (isadsShow == false)
        {
            fuhuo_time -= Time.deltaTime;
            bar.GetChild("number").text = ((int)fuhuo_time).ToString();
            // The bar fills as time runs down; 2.5 seconds left reads 50. The extra 0.2 s keeps
            // the shown number at 5 briefly.
            bar.value = 100 * (5 - fuhuo_time) / 5f;
            if (fuhuo_time < 0)
            {
                ToCloseSelfUI();
                GTween.DelayedCall(0.2f).OnComplete(() =>
                             {
                                 GameToOtherPanel(UIPanelType.GameOverPanel);
                             });
            }
        }

    }
}
