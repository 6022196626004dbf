/*
 * Shows the match result from GameFirePanel's outcome, the gold earned and a four-level progress
 * bar, and saves the next level on a win. Either button pays the gold, doubled when the reward ad
 * completes, and then returns to the main UI.
 */
using FairyGUI;
using UnityEngine;

public class GameOverPanel : BasePanel
{
    int get_gold;
    GProgressBar bar;
    bool issuccess;
    int level;
    public GameOverPanel(string packageName, UIPanelType uiPanelType, UIManager uiManager) : base(packageName, uiPanelType, uiManager)
    {

    }

    protected override void OnInitPannel()
    {
        bar = contentPane.GetChild("bar").asProgress;
        Messenger.AddListener(AdsEvents.Ads_gameover_get_reward, OnFinishAds);
        // Back pays the base gold; after a loss a full-screen ad is shown as well.
        contentPane.GetChild("btn_back").onClick.Add(() =>
        {
            AddGold(1);
            if (GameFirePanel.Instace._gameOverState == GameOverState.FAILED)
            {
                AdsManager.Instance.UI_ShowFullscreenVideo();
            }
        });

        contentPane.GetChild("btn_ads").onClick.Add(() =>
        {
            AdsManager.Instance.GameShowReward(AdsEvents.Ads_gameover_get_reward);
        });
    }

    protected override void OnHide()
    {
        if (Messenger.eventTable[AdsEvents.Ads_gameover_get_reward] != null)
        {
            Messenger.RemoveListener(AdsEvents.Ads_gameover_get_reward, OnFinishAds);
        }
    }

    private void OnFinishAds()
    {
        AddGold(2);
    }

    /// <summary>
    /// Pays get_gold times beisu and leaves; 30 gold becomes 60 after the reward ad.
    /// </summary>
    private void AddGold(int beisu)
    {
        int gold_ads = get_gold * beisu;
        Debug.Log("get_gold== " + gold_ads + "   beisu= " + beisu);
        DataManager.OnChangeGold(gold_ads);

        OnBack();
    }

    protected override void OnShown()
    {
        issuccess = false;
        OnScaleShow();
        GameFaildOrSuccess();
        contentPane.GetChild("btn_gold").asButton.title = DataManager.OnChangeGold(0);
        PlayerPrefs.SetString(DataEvents.Data_player_offline_time, TimeManger.OnAtGameTime().ToString());
    }

    void OnBack()
    {
        ToCloseSelfUI();
        GameManager.Instance.currentUiManager.MainUIManager();
        CameraMove.Instance.OnEndToStartCamera();
        // level still holds the value read before the increment, so a win on level 6, 9 or 12
        // shows an ad.
        if (issuccess && level % 3 == 0)
        {
            AdsManager.Instance.UI_ShowFullscreenVideo();
        }
    }

    private void GameFaildOrSuccess()
    {
        level = PlayerPrefs.GetInt(DataEvents.Data_game_level);
        JsonConfigs.LeveLBase config = DataManager.LeveLBases_cfg[level];
        if (GameFirePanel.Instace._gameOverState == GameOverState.SUCCESS)
        {
            SetBar(level, true);
            get_gold = config.SuccessGold;
            Debug.Log(level + "   等级 对应金币 ====" + get_gold);
            contentPane.GetChild("icon").asLoader.url = ResPath.Res_Common + "icon_shengli";
            // The next level is saved here, before any button is pressed.
            PlayerPrefs.SetInt(DataEvents.Data_game_level, level + 1);
            issuccess = true;
        }
        else if (GameFirePanel.Instace._gameOverState == GameOverState.FAILED)
        {
            SetBar(level, false);
            get_gold = config.FailGold;
            contentPane.GetChild("icon").asLoader.url = ResPath.Res_Common + "icon_shibai";
        }

        contentPane.GetChild("txt_gold").text = get_gold.ToString();

    }


    /// <summary>
    /// Shows the block of four levels that contains level, ending at the first multiple of 4 at or
    /// above it. Level 6 gives box_level 8, labels 5 to 8 and a half-full bar. Level 0 still gives
    /// 4, since the search starts at 1.
    /// </summary>
    void SetBar(int level, bool isSuccess)
    {
        int box_level = 0;
        for (int i = 1; i < 1000; i++)
        {
            if ((i % 4 == 0) && i >= level)
            {
                box_level = i;
                break;
            }
        }

        for (int i = 1; i <= 4; i++)
        {
            bar.GetChild("level" + i).text = (box_level - 4 + i).ToString();
            // Earlier levels are black, and the current and later ones white; on a win the current
            // label gives way to a check mark.
            if (level > (box_level - 4 + i))
            {
                bar.GetChild("level" + i).asTextField.color = Color.black;
            }
            else
            {
                bar.GetChild("level" + i).asTextField.color = Color.white;
            }

            if (isSuccess && level == (box_level - 4 + i))
            {
                bar.GetChild("gou" + i).visible = true;
                bar.GetChild("level" + i).visible = false;
            }
            else
            {
                bar.GetChild("gou" + i).visible = false;
            }
        }
        bar.value = (1 - (box_level - level) / 4f) * 100;
    }

}
