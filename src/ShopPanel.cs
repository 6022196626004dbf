/*
 * Drives the shop screen, with two virtual FairyGUI lists of skins and scenes built from
 * `DataManager` configs. An item is locked until the saved game level reaches its `UnLock`. While
 * its saved ad counter is positive, a click shows a rewarded ad. The `Messenger` reward callback
 * then decrements the counter and applies the selection. A selection is written both to
 * `MainPanel.Instace` and to `PlayerPrefs`. A skin selection also rebuilds a spinning preview
 * object, which `OnUpdate` turns each frame.
 */
using FairyGUI;
using UnityEngine;
using UnityEngine.SceneManagement;

public class ShopPanel : BasePanel
{
    private GButton btn_tuoluo;
    private GButton btn_scene;

    private GList shop_tuoluo_list;
    private GList shop_scene_list;

    /// <summary>
    /// The preview instance. It is destroyed and rebuilt on every skin selection.
    /// </summary>
    public GameObject Player;
    private int _gameLevel;
    private GameObject effect_zhanshi;

    /// <summary>
    /// Zero-based list index held while an ad plays. Adding 1 gives the config ID.
    /// </summary>
    private int select_tuoluo_id;
    private int select_scene_id;

    public ShopPanel(string packageName, UIPanelType uiPanelType, UIManager uiManager) : base(packageName, uiPanelType, uiManager)
    {
    }

    /// <summary>
    /// `LoadScene(int)` takes a build index, which is read here from the saved scene ID.
    /// </summary>
    protected override void OnInitPannel()
    {
        contentPane.GetChild("btn_back").onClick.Add(() => {
            SceneManager.LoadScene(PlayerPrefs.GetInt(DataEvents.Data_Select_Scene_id));
            ToOtherPanel(UIPanelType.MainPanel);
        });

        btn_scene = contentPane.GetChild("btn_scene").asButton;
        btn_tuoluo = contentPane.GetChild("btn_tuoluo").asButton;
        
        shop_tuoluo_list = contentPane.GetChild("shop_tuoluo_list").asList;
        // In a virtual list only visible items exist, and `itemRenderer` is called with each
        // recycled button's index whenever it is shown.
        shop_tuoluo_list.SetVirtual();
        shop_tuoluo_list.itemRenderer = TuoLuoListItem;
        shop_tuoluo_list.numItems = DataManager.SkinBase_cfg.Count;

        shop_scene_list = contentPane.GetChild("shop_scene_list").asList;
        shop_scene_list.SetVirtual();
        shop_scene_list.itemRenderer = SceneListItem;
        shop_scene_list.numItems = DataManager.SceneBase_cfg.Count;
    }

    private void TuoLuoListItem(int index, GObject obj)
    {
        GButton b = obj as GButton;

        // List index 0 maps to config ID 1, so item IDs must run 1..Count.
        JsonConfigs.SkinBase _skinBase = DataManager.SkinBase_cfg[index + 1];

        b.GetChild("select").visible = (MainPanel.Instace.select_tuoluo_id) == (index + 1);

        b.icon = ResPath.Res_Common + _skinBase.Name;

        // Three states: locked shows the required level; unlocked with a positive counter shows
        // the ads badge; unlocked with zero is free to pick.
        if (_gameLevel >= _skinBase.UnLock)
        {
            b.GetChild("lock").visible = false;
            if (PlayerPrefs.GetInt(DataEvents.Data_shop_tuoluo_number_ + _skinBase.ID) <= 0)
            {
                b.GetChild("ads").visible = false;
            }
            else
            {
                b.GetChild("ads").visible = true;
            }
        }
        else
        {
            b.GetChild("lock").visible = true;
            b.GetChild("txt_level").text = _skinBase.UnLock.ToString();
        }

        // `Set` replaces any handler, because recycled buttons would otherwise keep stacked
        // handlers from items they showed before.
        b.onClick.Set(() => {
            if (_gameLevel >= _skinBase.UnLock)
            {
                if (PlayerPrefs.GetInt(DataEvents.Data_shop_tuoluo_number_ + _skinBase.ID) <= 0)
                {
                    OnSelectTuoluo(index);
                }
                else
                {
                    // The index is saved before the ad, because the reward arrives later through
                    // the `Ads_shop_tuoluo` event to `OnAdsFinishTuoluo`.
                    select_tuoluo_id = index;
                    AdsManager.Instance.GameShowReward(AdsEvents.Ads_shop_tuoluo);
                }
            }
            else
            {
                OnSendTipBoxUI(_skinBase.UnLock + " 级解锁陀螺");
            }
        });

    }

    /// <summary>
    /// Each finished ad lowers the skin's counter by one. For example, `AdsNumber` 3 needs three
    /// ads, and only on the third does the count reach 0 and the badge vanish. The skin is selected
    /// after every ad.
    /// </summary>
    private void OnAdsFinishTuoluo()
    {
        if (Player)
        {
            Object.Destroy(Player);
        }

        int count = PlayerPrefs.GetInt(DataEvents.Data_shop_tuoluo_number_ + DataManager.SkinBase_cfg[select_tuoluo_id + 1].ID) - 1;
        PlayerPrefs.SetInt(DataEvents.Data_shop_tuoluo_number_ + DataManager.SkinBase_cfg[select_tuoluo_id + 1].ID, count);
        OnSelectTuoluo(select_tuoluo_id);
    }

    /// <summary>
    /// The 1-based ID is saved in both places. The list is then refreshed so the `"select"` marker
    /// moves to the new item.
    /// </summary>
    private void OnSelectTuoluo(int index)
    {
        MainPanel.Instace.select_tuoluo_id = index+1;
        PlayerPrefs.SetInt(DataEvents.Data_player_skin, index + 1);
        OnCreatePlayer();
        shop_tuoluo_list.RefreshVirtualList();
     } 

    private void SceneListItem(int index, GObject obj)
    {
        GButton b = obj as GButton;
        JsonConfigs.SceneBase _sceneBase = DataManager.SceneBase_cfg[index + 1];

        b.GetChild("select").visible = (MainPanel.Instace.select_scene_id) == (index + 1);
        b.icon = ResPath.Res_Common + _sceneBase.Name;

        if (_gameLevel >= _sceneBase.UnLock)
        {
            b.GetChild("lock").visible = false;

            if (PlayerPrefs.GetInt(DataEvents.Data_shop_scene_number_ + _sceneBase.ID) <= 0)
            {
                b.GetChild("ads").visible = false;
            }
            else
            {
                b.GetChild("ads").visible = true;
            }
        }
        else
        {
            b.GetChild("lock").visible = true;
            b.GetChild("txt_level").text = _sceneBase.UnLock.ToString();
        }

        b.onClick.Set(() => {
            if (_gameLevel >= _sceneBase.UnLock)
            {
                if (PlayerPrefs.GetInt(DataEvents.Data_shop_scene_number_ + _sceneBase.ID) <= 0)
                {
                    OnSelectScene(index);
                }
                else
                {
                    select_scene_id = index;
                    AdsManager.Instance.GameShowReward(AdsEvents.Ads_shop_scene);
                }
            }
            else
            {
                OnSendTipBoxUI(_sceneBase.UnLock + " 级解锁场景");
            }
        });
    }

    /// <summary>
    /// Runs on the `Ads_shop_scene` event. It decrements the pending scene's counter by one and
    /// then selects that scene.
    /// </summary>
    private void OnAdsFinishScene()
    {
        int count = PlayerPrefs.GetInt(DataEvents.Data_shop_scene_number_ + (select_scene_id + 1)) - 1;
        PlayerPrefs.SetInt(DataEvents.Data_shop_scene_number_ + (select_scene_id + 1), count);
        OnSelectScene(select_scene_id);
    }

    private void OnSelectScene(int index)
    {
        // The scene is swapped in place through `SceneArry`. The saved ID is what the back button
        // later loads.
        SceneArry.Instance.OnShowScene(index+1);
        MainPanel.Instace.select_scene_id = index + 1;
        PlayerPrefs.SetInt(DataEvents.Data_Select_Scene_id, index + 1);
        shop_scene_list.RefreshVirtualList();
    }

    /// <summary>
    /// `Object.Destroy` completes at frame end. The 0.1 s delay lets the old preview become null,
    /// and the null check means overlapping calls build only one new preview.
    /// </summary>
    private void OnCreatePlayer()
    {
        if (Player)
        {
            Object.Destroy(Player);
        }

        GTween.DelayedCall(0.1f).OnComplete(() => {
            if (Player == null)
            {
                string skinName = DataManager.OnGetSkinName(PlayerPrefs.GetInt(DataEvents.Data_player_skin));
                Player = Object.Instantiate(Resources.Load<GameObject>("Prefabs/TuoLuos/" + skinName));

                if (effect_zhanshi == null)
                {
                    // The `"zhanshi"` effect is instantiated once and later only replayed.
                    effect_zhanshi = Object.Instantiate(Resources.Load<GameObject>("Effect/zhanshi"));
                }
                else
                {
                    effect_zhanshi.GetComponent<ParticleSystem>().Play();
                }
                // Freezing X and Z rotation leaves the preview free to spin only about Y. The
                // collider is raised 0.1 so it sits on the ground, and the object is then scaled
                // up four times.
                Player.AddComponent<Rigidbody>().constraints = RigidbodyConstraints.FreezeRotationX | RigidbodyConstraints.FreezeRotationZ;
                Player.AddComponent<SphereCollider>().radius = 0.1f;
                Player.GetComponent<SphereCollider>().center = new Vector3(0,0.1f,0);
                Player.transform.position = Vector3.zero;
                Player.transform.localScale *= 4;                
            }
        });
    }

    protected override void OnUpdate()
    {
        if (Player)
        {
            // Turns by a fixed amount per frame, so the spin speed follows the frame rate.
            Player.transform.Rotate(Player.transform.up * 5f, Space.Self);
        }
    }


    /// <summary>
    /// Paired with `OnShown`, so an ad that finishes after the panel closes is not handled here.
    /// </summary>
    protected override void OnHide()
    {
        Messenger.RemoveListener(AdsEvents.Ads_shop_tuoluo, OnAdsFinishTuoluo);
        Messenger.RemoveListener(AdsEvents.Ads_shop_scene, OnAdsFinishScene);
    }

    protected override void OnShown()
    {
        // Both listeners are added on each show and removed on hide, so each ad reward is handled
        // once.
        Messenger.AddListener(AdsEvents.Ads_shop_tuoluo, OnAdsFinishTuoluo);
        Messenger.AddListener(AdsEvents.Ads_shop_scene, OnAdsFinishScene);
        // Read on each show so the lock states reflect current progress.
        _gameLevel = PlayerPrefs.GetInt(DataEvents.Data_game_level);

        // Builds the preview 0.2 s after showing.
        GTween.DelayedCall(0.2f).OnComplete(() => { OnCreatePlayer(); });

        OnScaleShow();

        // Redraws both lists with the new level and counters.
        shop_scene_list.RefreshVirtualList();
        shop_tuoluo_list.RefreshVirtualList();
}
}
