/*
 * Main menu screen that shows and upgrades the player's attack and blood stats. Each stat's value
 * comes from a config row indexed by purchased level plus ad-granted level, both kept in
 * PlayerPrefs. A click buys the next level with gold; when gold is short and the button is
 * enabled, it asks for a rewarded ad, whose reward message reaches OnFinishAttack or
 * OnFinishBlood. OnUpdate polls each frame: OnCheckUpdataTime reopens ad offers, and the "upgrade"
 * marks then decide whether the buttons are clickable.
 */
using FairyGUI;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// 主界面
/// </summary>
public class MainPanel : BasePanel
{
    /// <summary>
    /// Set by the constructor, so it refers to the last MainPanel built; OfflinePanel and AddPanel
    /// pay gold through it.
    /// </summary>
    public static MainPanel Instace;
    private GButton btn_attack;
    private GButton btn_blood;
    private GButton btn_gold;
    private GButton btn_shop;
    /// <summary>
    /// Skin and scene ids, read from PlayerPrefs in OnShown.
    /// </summary>
    public int select_tuoluo_id;
    public int select_scene_id;
    /// <summary>
    /// Cached in OnShown; OnCheckUpdataTime offers ads only when it is above 1.
    /// </summary>
    int game_level;
    public MainPanel(string packageName, UIPanelType uiPanelType, UIManager uiManager) : base(packageName, uiPanelType, uiManager)
    {
        Instace = this;

        
    }

    protected override void OnInitPannel()
    {
        contentPane.GetChild("btn_set").onClick.Add(() =>
        {
            ToOtherPanel(UIPanelType.SetPanel);
        });
        btn_shop = contentPane.GetChild("btn_shop").asButton;

        btn_shop.onClick.Add(() =>
        {
            SceneManager.LoadScene("xuantuoluo");
            ToOtherPanel(UIPanelType.ShopPanel);
        });
        contentPane.GetChild("btn_start").onClick.Add(() =>
        {
            OnEnterGame();
        });
        btn_gold = contentPane.GetChild("btn_gold").asButton;
        btn_gold.onClick.Add(() =>
        {
            ToOtherPanel(UIPanelType.AddPanel);
        });
        //人物属性
        btn_attack = contentPane.GetChild("btn_attack").asButton;
        btn_blood = contentPane.GetChild("btn_blood").asButton;
        btn_attack.onClick.Add(() =>
        {
            OnGetAtBloodAndAttack("attack");
        });
        btn_blood.onClick.Add(() =>
        {
            OnGetAtBloodAndAttack("blood");
        });
    }

    /// <summary>
    /// Reward for the attack ad: raises the ad-granted count by one, then shows the value of the
    /// row at purchased level plus that count. If the value rose, for example from a title of 10 to
    /// a new Attack of 12, the "value" child shows "+2" and transition t0 plays before the title
    /// and price change; otherwise they change at once.
    /// </summary>
    private void OnFinishAttack()
    {
        int ads_a = PlayerPrefs.GetInt(DataEvents.Data_ads_attack_number) + 1;
        PlayerPrefs.SetInt(DataEvents.Data_ads_attack_number, ads_a);
        // Stamps the ad upgrade time as the ad pays; OnCheckUpdataTime offers the ad again only
        // after 60 more seconds.
        PlayerPrefs.SetString(DataEvents.Data_Ads_attack_up_time, TimeManger.OnAtGameTime().ToString());
        int number_attack = PlayerPrefs.GetInt(DataEvents.Data_player_attack_number) + ads_a;
        float _attack = DataManager.PlayerAttactBases_cfg[number_attack].Attack;
        float dif = _attack - int.Parse(btn_attack.title);
        if (dif > 0)
        {
            btn_attack.GetChild("value").text = "+" + dif;
            btn_attack.GetTransition("t0").Play(() =>
            {
                btn_attack.title = _attack.ToString();
                // The price shown here comes from the row after the effective level, which is
                // purchased level plus ads.
                btn_attack.GetChild("gold").text = (DataManager.PlayerAttactBases_cfg[number_attack + 1].AttackGold).ToString();
                Debug.Log($"sssssssss===============================<>>>>>>>>>btn_attack");
            });
        }
        else
        {
            btn_attack.title = _attack.ToString();
            btn_attack.GetChild("gold").text = (DataManager.PlayerAttactBases_cfg[number_attack + 1].AttackGold).ToString();
        }
    }
    /// <summary>
    /// Same steps as OnFinishAttack for the blood stat, using the blood ad count, time stamp and
    /// table.
    /// </summary>
    private void OnFinishBlood()
    {
        int ads_b = PlayerPrefs.GetInt(DataEvents.Data_ads_blood_number) + 1;
        PlayerPrefs.SetInt(DataEvents.Data_ads_blood_number, ads_b);
        PlayerPrefs.SetString(DataEvents.Data_Ads_blood_up_time, TimeManger.OnAtGameTime().ToString());
        int number_blood = PlayerPrefs.GetInt(DataEvents.Data_player_blood_number) + ads_b;
        float _blood = DataManager.PlayerBloodBases_cfg[number_blood].Blood;
        float dif = _blood - int.Parse(btn_blood.title);
        if (dif > 0)
        {
            btn_blood.GetChild("value").text = "+" + dif;
            btn_blood.GetTransition("t0").Play(() =>
            {
                btn_blood.title = _blood.ToString();
                btn_blood.GetChild("gold").text = (DataManager.PlayerBloodBases_cfg[number_blood + 1].BloodGold).ToString();
            });
        }
        else
        {
            btn_blood.title = _blood.ToString();
            btn_blood.GetChild("gold").text = (DataManager.PlayerBloodBases_cfg[number_blood + 1].BloodGold).ToString();
        }
    }

    //进入游戏
    private void OnEnterGame()
    {
        // Switches to the game UI first, then copies the displayed attack and blood titles into
        // the player's TuoLuoItem. The button titles are therefore the source of the stats taken
        // into battle.
        GameManager.Instance.currentUiManager.GameUIManager();
        PlayerManager.Instance.Player.GetComponent<TuoLuoItem>().attack = int.Parse(btn_attack.title);
        PlayerManager.Instance.Player.GetComponent<TuoLuoItem>().blood = int.Parse(btn_blood.title);
    }
    /// <summary>
    /// 属性添加
    /// </summary>
    /// <param name="typeadd"></param>
    public void OnGetAtBloodAndAttack(string typeadd)
    {
        // A typeadd of "attack" or "blood" tries one purchase; any other value, null included,
        // only refreshes titles, prices and marks. Gold is stored as a string and parsed here.
        int gold = int.Parse(PlayerPrefs.GetString(DataEvents.Data_Total_Gold));

        int _number_attack = PlayerPrefs.GetInt(DataEvents.Data_player_attack_number);
        int ads_attack = PlayerPrefs.GetInt(DataEvents.Data_ads_attack_number);
        int _number_blood = PlayerPrefs.GetInt(DataEvents.Data_player_blood_number);
        int ads_blood = PlayerPrefs.GetInt(DataEvents.Data_ads_blood_number);

        // These marks reflect gold before any purchase in this call; they are set again after the
        // refresh below.
        btn_attack.GetChild("upgrade").visible = (gold >= DataManager.PlayerAttactBases_cfg[_number_attack + 1].AttackGold);
        btn_blood.GetChild("upgrade").visible = (gold >= DataManager.PlayerBloodBases_cfg[_number_blood + 1].BloodGold);

        if (typeadd == "attack")
        {
            // Buying raises the purchased level by one, takes the price of that next row from the
            // gold and plays upgrade effect 1 (effect 2 for blood).
            if (gold >= DataManager.PlayerAttactBases_cfg[_number_attack + 1].AttackGold)
            {
                PlayerPrefs.SetInt(DataEvents.Data_player_attack_number, _number_attack + 1);
                DataManager.OnChangeGold(-DataManager.PlayerAttactBases_cfg[_number_attack + 1].AttackGold);
                PlayerManager.Instance.OnUpEffect(1);
            }
            else
            {
                // Gold is short here. enabled holds what the last OnUpdate set, which stays true
                // while OnCheckUpdataTime keeps the ad offer open, so the click asks for an ad and
                // its reward arrives later in OnFinishAttack. Both branches return before the
                // refresh.
                if (btn_attack.enabled)
                {
                    Debug.Log("=========================attack");
                    AdsManager.Instance.GameShowReward(AdsEvents.Ads_attack);
                    return;
                }
                else
                {
                    OnSendTipBoxUI("金币不足");
                    return;
                }
            }
        }
        else if (typeadd == "blood")
        {
            if (gold >= DataManager.PlayerBloodBases_cfg[_number_blood + 1].BloodGold)
            {
                PlayerPrefs.SetInt(DataEvents.Data_player_blood_number, _number_blood + 1);
                DataManager.OnChangeGold(-DataManager.PlayerBloodBases_cfg[_number_blood + 1].BloodGold);
                PlayerManager.Instance.OnUpEffect(2);
            }
            else
            {
                // Same choice for blood: an ad while the button is enabled, the tip otherwise.
                if (btn_blood.enabled)
                {
                    AdsManager.Instance.GameShowReward(AdsEvents.Ads_blood);
                    return;
                }
                else
                {
                    OnSendTipBoxUI("金币不足");
                    return;
                }
            }
        }

        // Effective level is purchased plus ad count. The purchased levels are read again, so after
        // a coin purchase the labels and marks below use the next level's price.
        _number_attack = PlayerPrefs.GetInt(DataEvents.Data_player_attack_number);
        _number_blood = PlayerPrefs.GetInt(DataEvents.Data_player_blood_number);
        // Example: a purchased blood level of 3 and an ad count of 1 read row 4. If its Blood is
        // 80 against a title of 70, "+10" shows while t0 plays.
        int numberBlood = PlayerPrefs.GetInt(DataEvents.Data_player_blood_number) + ads_blood;
        float _blood = DataManager.PlayerBloodBases_cfg[numberBlood].Blood;
        float difBlood = _blood - int.Parse(btn_blood.title);
        if (difBlood > 0)
        {
           
        btn_blood.GetChild("value").text = "+" + difBlood;
        btn_blood.GetTransition("t0").Play(() =>
        {
            btn_blood.title = _blood.ToString();
            // The price label follows purchased level plus one, without the ad count.
            btn_blood.GetChild("gold").text = (DataManager.PlayerBloodBases_cfg[_number_blood + 1].BloodGold).ToString();

        });
        }
        else
        {
            btn_blood.title = _blood.ToString();
            btn_blood.GetChild("gold").text = (DataManager.PlayerBloodBases_cfg[_number_blood + 1].BloodGold).ToString();
        }

        int numberAttack = PlayerPrefs.GetInt(DataEvents.Data_player_attack_number) + ads_attack;
        float _attack = DataManager.PlayerAttactBases_cfg[numberAttack].Attack;
        float difAttack = _attack - int.Parse(btn_attack.title);
        if (difAttack > 0)
        {
            btn_attack.GetChild("value").text = "+" + difAttack;
            btn_attack.GetTransition("t0").Play(() =>
            {
                btn_attack.title = _attack.ToString();
                btn_attack.GetChild("gold").text = (DataManager.PlayerAttactBases_cfg[_number_attack + 1].AttackGold).ToString();

            });
        }
        else
        {
            btn_attack.title = _attack.ToString();
            btn_attack.GetChild("gold").text = (DataManager.PlayerAttactBases_cfg[_number_attack + 1].AttackGold).ToString();
        }

        // Passing 0 returns the current total as display text without changing it.
        btn_gold.title = DataManager.OnChangeGold(0);
        // Gold is read again after any purchase so the marks match the new balance. An affordable
        // stat shows "upgrade" and hides "ads"; otherwise the reverse.
        gold = int.Parse(PlayerPrefs.GetString(DataEvents.Data_Total_Gold));
        if (gold >= DataManager.PlayerAttactBases_cfg[_number_attack + 1].AttackGold)
        {
            btn_attack.GetChild("upgrade").visible = true;
            btn_attack.GetChild("ads").visible = false;
        }
        else
        {
            btn_attack.GetChild("upgrade").visible = false;
            btn_attack.GetChild("ads").visible = true;
        }
        if (gold >= DataManager.PlayerBloodBases_cfg[_number_blood + 1].BloodGold)
        {
            btn_blood.GetChild("upgrade").visible = true;
            btn_blood.GetChild("ads").visible = false;
        }
        else
        {
            btn_blood.GetChild("upgrade").visible = false;
            btn_blood.GetChild("ads").visible = true;
        }
    }

    /// <summary>
    /// Runs every frame from OnUpdate, and only from game level 2 on. Once the wait since a stat's
    /// last ad upgrade has passed and its next row is unaffordable, it shows both marks and enables
    /// the button, so a click takes the ad path. Whenever the stat is affordable it hides the "ads"
    /// mark.
    /// </summary>
    private void OnCheckUpdataTime()
    {
        if (game_level > 1)
        {
            int gold = int.Parse(PlayerPrefs.GetString(DataEvents.Data_Total_Gold));
            int _number_attack = PlayerPrefs.GetInt(DataEvents.Data_player_attack_number);
            int _number_blood = PlayerPrefs.GetInt(DataEvents.Data_player_blood_number);
            if (TimeManger.OnAtGameTime() - long.Parse(PlayerPrefs.GetString(DataEvents.Data_Ads_attack_up_time)) > 60)
            {
                if (gold < DataManager.PlayerAttactBases_cfg[_number_attack + 1].AttackGold)
                {
                    btn_attack.GetChild("upgrade").visible = true;
                    btn_attack.soundVolumeScale = 0.2f;
                    btn_attack.enabled = true;
                    btn_attack.GetChild("ads").visible = true;
                }
            }
            if (gold >= DataManager.PlayerAttactBases_cfg[_number_attack + 1].AttackGold)
            {
                btn_attack.GetChild("ads").visible = false;
            }

            if (TimeManger.OnAtGameTime() - long.Parse(PlayerPrefs.GetString(DataEvents.Data_Ads_blood_up_time)) > 60)
            {
                if (gold < DataManager.PlayerBloodBases_cfg[_number_blood + 1].BloodGold)
                {
                    btn_blood.GetChild("upgrade").visible = true;
                    btn_blood.soundVolumeScale = 0.2f;
                    btn_blood.enabled = true;
                    btn_blood.GetChild("ads").visible = true;
                }
            }
            if (gold >= DataManager.PlayerBloodBases_cfg[_number_blood + 1].BloodGold)
            {
                btn_blood.GetChild("ads").visible = false;
            }
        }
    }
    /// <summary>
    /// Refreshes from PlayerPrefs on every show: level, chosen skin and scene, stat labels via a
    /// refresh-only pass, shop icon from the skin name, and level text. CheckOffline may then move
    /// on to another panel.
    /// </summary>
    protected override void OnShown()
    {
        // Added on each show, as OnHide removes them.
        Messenger.AddListener(AdsEvents.Ads_attack, OnFinishAttack);
        Messenger.AddListener(AdsEvents.Ads_blood, OnFinishBlood);
        game_level = PlayerPrefs.GetInt(DataEvents.Data_game_level);
        select_tuoluo_id = PlayerPrefs.GetInt(DataEvents.Data_player_skin);
        select_scene_id = PlayerPrefs.GetInt(DataEvents.Data_Select_Scene_id);
        OnGetAtBloodAndAttack(null);
        btn_shop.icon = ResPath.Res_Common + DataManager.OnGetSkinName(PlayerPrefs.GetInt(DataEvents.Data_player_skin));
        contentPane.GetChild("txt_level").text = PlayerPrefs.GetInt(DataEvents.Data_game_level).ToString();
        CheckOffline();
        // The guide key is written right after the guide opens, so the start guide shows once per
        // saved data.
        if (!PlayerPrefs.HasKey(GuideEvents.Main_Start_guide))
        {
            OpenGuide("点击“对战”，开始游戏", contentPane.GetChild("btn_start").asButton.position, OnEnterGame);
            PlayerPrefs.SetInt(GuideEvents.Main_Start_guide, 1);
        }
    }
    /// <summary>
    /// Each frame the "upgrade" mark decides whether a stat button is clickable and audible.
    /// OnCheckUpdataTime runs first, so this frame uses the marks it sets.
    /// </summary>
    protected override void OnUpdate()
    {
        OnCheckUpdataTime();
        if (btn_attack.GetChild("upgrade").visible)
        {
            btn_attack.soundVolumeScale = 0.2f;
            btn_attack.enabled = true;
        }
        else
        {
            btn_attack.soundVolumeScale = 0;
            btn_attack.enabled = false;
        }
        if (btn_blood.GetChild("upgrade").visible)
        {
            btn_blood.soundVolumeScale = 0.2f;
            btn_blood.enabled = true;
        }
        else
        {
            btn_blood.soundVolumeScale = 0;
            btn_blood.enabled = false;
        }
        // Keyboard shortcuts: G raises the saved game level by one and rebuilds the player; D adds
        // 500 gold.
        if (Input.GetKeyDown(KeyCode.G))
        {
            int level = PlayerPrefs.GetInt(DataEvents.Data_game_level);
            PlayerPrefs.SetInt(DataEvents.Data_game_level, level + 1);
            contentPane.GetChild("txt_level").text = PlayerPrefs.GetInt(DataEvents.Data_game_level).ToString();
            PlayerManager.Instance.OnCreatePlayer();
        }
        //金币
        if (Input.GetKeyDown(KeyCode.D))
        {
            OnChangeGold(500);
        }
    }




    /// <summary>
    /// Adds the amount through DataManager, then updates the gold label and runs a refresh-only
    /// pass so marks and prices follow the new balance.
    /// </summary>
    public void OnChangeGold(int _gold)
    {
        DataManager.OnChangeGold(_gold);
        btn_gold.title = DataManager.OnChangeGold(0);
        OnGetAtBloodAndAttack(null);
    }


    /// <summary>
    /// Offline earnings come first: if any are owed, the offline panel opens, and it opens the
    /// update panel itself after paying. Otherwise the update panel opens only while isOpenUpdateUI
    /// is false, and the flag is set before switching.
    /// </summary>
    void CheckOffline()
    {
        if (TimeManger.OnGetOfflineMoney(PlayerPrefs.GetString(DataEvents.Data_player_offline_time)) > 0)
        {
            Debug.Log("打开离线收益=====");
            ToOtherPanel(UIPanelType.OfflinePanel);
        }
        else
        {
            Debug.Log("gengxin================");
            if (!CheckUpdataApp.Instance.isOpenUpdateUI && CheckUpdataApp.Instance.isUpdateApp)
            {
                CheckUpdataApp.Instance.isOpenUpdateUI = true;
                ToOtherPanel(UIPanelType.UpdatePanel);
            }
        }
    }

    /// <summary>
    /// Removes the ad listeners added in OnShown, checking the event table for each event first.
    /// </summary>
    protected override void OnHide()
    {
        if (Messenger.eventTable.ContainsKey(AdsEvents.Ads_blood))
        {
            Messenger.RemoveListener(AdsEvents.Ads_blood, OnFinishBlood);
        }
        if (Messenger.eventTable.ContainsKey(AdsEvents.Ads_attack))
        {
            Messenger.RemoveListener(AdsEvents.Ads_attack, OnFinishAttack);
        }
    }
}
