// Jobs of the menu side, played through the start: launch, upgrades, keys, settings, shop, free gold, offline earnings, updates, guides, tips, quit.
using System.Linq;
using FairyGUI;
using Fancy.Mob;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class MenuTests : GameTest
{
    /// <summary>
    /// Takes the newest tip box on the Main root, because an earlier tip can still be fading out
    /// when the next one appears.
    /// </summary>
    static string Tip => OnRoot("Main").OfType<TipBoxUI>().Last().GetChild("txt").text;

    [Fact]
    public void LaunchLoadsTheSavedArenaTheTablesAndTheMenu()
    {
        player = new UnityPlayer(prefsFile, updateUrl);
        // The first wait ends while the Launch scene is still active. The second wait ends in
        // Scene1, so the launch screen lasts between 1.5 and 3 seconds.
        Run("wait 1.5");
        Assert.Equal("Launch", SceneManager.GetActiveScene().name);
        Run("wait 1.5");
        Assert.Contains("FancyMob: Init", Output);
        Assert.Contains("FancyMob: server config checked", Output);
        Assert.Contains("Audio: play bgm_main", Output);
        Assert.Equal("Scene1", SceneManager.GetActiveScene().name);
        // The level table must be fully loaded before the menu reads its prices, so all 20 rows
        // are expected here.
        Assert.Equal(20, DataManager.LeveLBases_cfg.Count);
        Assert.Equal("TuoLuo1(Clone)", Player.name);
        Assert.Equal("Boss1(Clone)", Boss.name);
        Assert.True(Shown("MainPanel"));
        Assert.Equal("1", UI("txt_level").text);
        Assert.Equal("0", UI("btn_gold").text);
        // At level 1 the attack upgrade is priced at 150 gold. The shown value of 50 rises by 10
        // with each purchase.
        Assert.Equal("50", UI("btn_attack").text);
        Assert.Equal("100", UI("btn_blood").text);
        Assert.Equal("150", UI("btn_attack").asCom.GetChild("gold").text);
        Assert.Equal("ui://Res_Common/TuoLuo1", UI("btn_shop").icon);
        Assert.Equal(0, Engine.exceptions);
        MainPanel menu = MainPanel.Instace;
        // A second copy of the GameManager prefab is spawned to check that it does not replace or
        // rebuild the menu that is already running.
        UnityEngine.Object.Instantiate(Resources.Load<GameObject>("GameManager"));
        Run("wait 0.1");
        Assert.Same(menu, MainPanel.Instace);
    }

    [Fact]
    public void DefaultsAreSeededOnceAndTheSavedArenaLoads()
    {
        // The first launch seeds the default preferences. The values written next then overwrite
        // those defaults before the restart.
        Launch();
        PlayerPrefs.SetString(DataEvents.Data_Total_Gold, "700");
        PlayerPrefs.SetInt(DataEvents.Data_Select_Scene_id, 3);
        PlayerPrefs.SetInt(DataEvents.Data_shop_tuoluo_number_ + 2, 0);
        // The restart must keep the overwritten values rather than seed again. Item 2's stored 0
        // survives, gold stays 700, and the saved arena 3 is loaded.
        Restart();
        Assert.Equal("Scene3", SceneManager.GetActiveScene().name);
        Assert.True(SceneArry.Instance.sceneArrys[3].activeSelf);
        Assert.False(SceneArry.Instance.sceneArrys[1].activeSelf);
        Assert.Equal(700, Gold);
        Assert.Equal(0, PlayerPrefs.GetInt(DataEvents.Data_shop_tuoluo_number_ + 2));
    }

    [Fact]
    public void GoldUpgradeTakesThePriceAndShowsTheNextOne()
    {
        Menu();
        // Key D adds 500 gold. The upgrade then costs 150, so 500 − 150 leaves the 350 checked
        // next.
        Run("key D", "wait 0.1", "click btn_attack");
        Assert.Equal(350, Gold);
        Assert.Equal(1, PlayerPrefs.GetInt(DataEvents.Data_player_attack_number));
        GComponent attack = UI("btn_attack").asCom;
        Assert.Equal("+10", attack.GetChild("value").text);
        // The upgrade effect is attached under the player's top as a child, so it is found through
        // the top's transform.
        Assert.True(Player.transform.Find("shengji_li(Clone)").gameObject.activeSelf);
        // The new label only appears once the "+10" popup finishes. After that the attack shows 50
        // + 10 = 60, and the next price rises from 150 to 200.
        Run("wait 0.6");
        Assert.Equal("60", attack.text);
        Assert.Equal("200", attack.GetChild("gold").text);
        Assert.True(attack.GetChild("upgrade").visible);
    }

    [Fact]
    public void ShortGoldUpgradesThroughAnAdOrTipsWhenNoAdIsReady()
    {
        // Level 2 is written before the menu opens because level 1 offers no ad upgrade. The gold
        // stays at 0, which is below the 150 price.
        PlayerPrefs.SetInt(DataEvents.Data_game_level, 2);
        Menu();
        // With too little gold, the click plays an ad instead. It raises attack and increments the
        // ad counter but spends no gold.
        Run("click btn_shop", "wait 0.5", "click btn_back", "wait 0.5", "click btn_attack", "wait 0.6");
        Assert.Equal(1, PlayerPrefs.GetInt(DataEvents.Data_ads_attack_number));
        Assert.Equal("60", UI("btn_attack").text);
        Assert.Equal("200", UI("btn_attack").asCom.GetChild("gold").text);
        Assert.Equal(0, Gold);
        Run("click btn_attack");
        Assert.Contains("btn_attack is disabled", Output);
        Assert.Equal(1, PlayerPrefs.GetInt(DataEvents.Data_ads_attack_number));
        // Backdating the last ad upgrade by 61 seconds ends its cooldown, so the button is enabled
        // again on the next frame.
        PlayerPrefs.SetString(DataEvents.Data_Ads_attack_up_time, (TimeManger.OnAtGameTime() - 61).ToString());
        Run("wait 0.1");
        Assert.True(UI("btn_attack").enabled);
        // When no video is ready, the blood upgrade is not counted and only the tip is shown.
        FancyMob.rewardedVideoReady = false;
        Run("click btn_blood");
        Assert.Equal(0, PlayerPrefs.GetInt(DataEvents.Data_ads_blood_number));
        Assert.Equal("广告未加载", Tip);
    }

    [Fact]
    public void LevelOneOffersNoAdUpgrade()
    {
        Menu();
        // At level 1 with no gold, neither the purchase path nor the ad path is available, so the
        // button is disabled.
        Run("click btn_attack");
        Assert.Contains("btn_attack is disabled", Output);
        Assert.Equal(0, PlayerPrefs.GetInt(DataEvents.Data_ads_attack_number));
    }

    [Fact]
    public void KeyGRaisesTheLevelAndRebuildsTheTopAndKeyDAddsGold()
    {
        Menu();
        GameObject oldTop = Player;
        // G raises the level by one, and D then adds the 500 gold that is checked on both the
        // label and the saved total.
        Run("key G", "key D");
        Assert.Equal(2, Level);
        Assert.Equal("2", UI("txt_level").text);
        // The old top was destroyed when the level changed. A destroyed Unity object compares as
        // false.
        Assert.False(oldTop);
        Assert.Equal("Boss2(Clone)", Boss.name);
        Assert.Equal(500, Gold);
        Assert.Equal("500", UI("btn_gold").text);
    }

    [Fact]
    public void SettingsSaveEachToggleAndApplySoundAndVibration()
    {
        Menu();
        // Turning audio off saves a 0 and pauses the background music.
        Run("click btn_set", "click btn_audio");
        Assert.Equal(0, PlayerPrefs.GetInt(DataEvents.Data_audio_state));
        Assert.False(GameManager.Instance.audioSource.isPlaying);
        Assert.Contains("Audio: pause bgm_main", Output);
        // With audio off, the toggle that follows must add no button sound. Counting before and
        // after proves that.
        int sounds = Count(Output, "Sound: Button");
        // Key E triggers a vibration request, which must be suppressed while the vibration setting
        // is 0.
        Run("click btn_vitate", "key E");
        Assert.Equal(sounds, Count(Output, "Sound: Button"));
        Assert.Equal(0, PlayerPrefs.GetInt(DataEvents.Data_vitate_state));
        Assert.DoesNotContain("Vibration: vibrate", Output);
        int plays = Count(Output, "Audio: play");
        Run("click btn_back");
        // The win and restart that follow check that both settings persist. After the restart, no
        // music starts and no button sound plays.
        WinABattle();
        Restart();
        Run("click btn_set");
        Assert.Equal(plays, Count(Output, "Audio: play"));
        Assert.Equal(sounds, Count(Output, "Sound: Button"));
        // A selected toggle here corresponds to a stored setting of 0.
        Assert.True(UI("btn_audio").asButton.selected);
        Assert.True(UI("btn_vitate").asButton.selected);
        // Turning both settings back on saves 1 for each, resumes the music, and lets the next
        // vibration through.
        Run("click btn_audio", "click btn_vitate", "key E");
        Assert.Equal(1, PlayerPrefs.GetInt(DataEvents.Data_audio_state));
        Assert.Equal(1, PlayerPrefs.GetInt(DataEvents.Data_vitate_state));
        Assert.True(GameManager.Instance.audioSource.isPlaying);
        Assert.Contains("Vibration: vibrate", Output);
    }

    [Fact]
    public void ShopSelectsFreeItemsUnlocksAdItemsAndTipsLockedOnes()
    {
        Menu();
        // Opening the shop switches to the xuantuoluo scene and hides the main menu.
        Run("click btn_shop", "wait 0.5");
        Assert.Equal("xuantuoluo", SceneManager.GetActiveScene().name);
        Assert.False(Shown("MainPanel"));
        ShopPanel shop = (ShopPanel)UI("ShopPanel");
        Assert.Equal("TuoLuo1(Clone)", shop.Player.name);
        GList skins = UI("shop_tuoluo_list").asList;
        // Row i holds item i + 1, so row 1 is top 2 and row 3 is top 4.
        GComponent Row(int i) => skins.GetChildAt(i).asCom;
        Assert.True(Row(0).GetChild("select").visible);
        Assert.True(Row(1).GetChild("ads").visible);
        Assert.True(Row(3).GetChild("lock").visible);
        Assert.False(Row(3).GetChild("ads").visible);
        // The locked row shows its unlock level, 5, instead of an ad badge.
        Assert.Equal("5", Row(3).GetChild("txt_level").text);
        // Clicking an ad item unlocks and selects it in one step, swaps the shop preview to
        // TuoLuo2, and moves the selection mark.
        Run("click shop_tuoluo_list 1", "wait 0.2");
        Assert.Equal(0, PlayerPrefs.GetInt(DataEvents.Data_shop_tuoluo_number_ + 2));
        Assert.Equal(2, PlayerPrefs.GetInt(DataEvents.Data_player_skin));
        Assert.Equal("TuoLuo2(Clone)", shop.Player.name);
        Assert.True(Row(1).GetChild("select").visible);
        Assert.False(Row(0).GetChild("select").visible);
        Run("click shop_tuoluo_list 3");
        Assert.Equal("5 级解锁陀螺", Tip);
        // Scene row 1 is arena 2. Choosing it stores the selection and activates that arena's
        // object right away.
        Run("click shop_scene_list 1");
        Assert.Equal(1, PlayerPrefs.GetInt(DataEvents.Data_shop_scene_number_ + 2));
        Assert.Equal(2, PlayerPrefs.GetInt(DataEvents.Data_Select_Scene_id));
        Assert.True(SceneArry.Instance.sceneArrys[2].activeSelf);
        Run("click shop_scene_list 2");
        Assert.Equal("5 级解锁场景", Tip);
        // Back must leave no mask behind, and it loads the arena and skin chosen in the shop.
        Run("click btn_back", "wait 0.1");
        Assert.Equal("Scene2", SceneManager.GetActiveScene().name);
        Assert.True(Shown("MainPanel"));
        Assert.Equal(0, Masks);
        Assert.Equal("TuoLuo2(Clone)", Player.name);
        Assert.Equal("ui://Res_Common/TuoLuo2", UI("btn_shop").icon);
        WinABattle();
        // After a win, row 2 (top 3) is clicked. Its stored value becomes 1, while item 2's stored
        // 0 is left unchanged.
        Run("click btn_shop", "click shop_tuoluo_list 2");
        Assert.Equal(1, PlayerPrefs.GetInt(DataEvents.Data_shop_tuoluo_number_ + 3));
        Assert.Equal(0, PlayerPrefs.GetInt(DataEvents.Data_shop_tuoluo_number_ + 2));
    }

    [Fact]
    public void FreeGoldPaysTheLevelsGoldAndItsCountdownSurvivesARestart()
    {
        Menu();
        // The first visit at level 1 is closed without claiming anything.
        Run("click btn_gold", "click btn_back");
        WinABattle();
        Run("click btn_gold");
        // At the level reached after the win, the free-gold panel offers 75.
        Assert.Equal("75", UI("txt_gold").text);
        Run("click btn_ads");
        // Claiming through the ad pays the 75, which is included in the total of 125, and closes
        // the panel.
        Assert.Equal(125, Gold);
        Assert.False(Shown("AddPanel"));
        Restart();
        Run("click btn_gold", "wait 0.1");
        GButton ads = UI("btn_ads").asButton;
        Assert.False(ads.enabled);
        // The countdown is saved, so after the restart the button stays disabled. Its title shows
        // seconds remaining between 110 and 119, allowing for time already passed.
        Assert.InRange(int.Parse(ads.title), 110, 119);
    }

    [Fact]
    public void OfflineEarningsArePaidByBandsAndResetTheClock()
    {
        // Backdating the last offline time by 7500 seconds makes the launch pay offline earnings.
        PlayerPrefs.SetString(DataEvents.Data_player_offline_time, (TimeManger.OnAtGameTime() - 300 - 7200).ToString());
        Launch();
        Assert.True(Shown("OfflinePanel"));
        // Being away for 7500 seconds pays 35 gold.
        Assert.Equal("35", UI("txt_gold").text);
        Run("click btn_get");
        Assert.Equal(35, Gold);
        Assert.False(Shown("OfflinePanel"));
        Assert.Equal(0, Masks);
        // Claiming sets the saved offline time to now, within a two-second margin.
        Assert.InRange(long.Parse(PlayerPrefs.GetString(DataEvents.Data_player_offline_time)) - TimeManger.OnAtGameTime(), -2, 0);
    }

    [Fact]
    public void OfflineAdPaysDoubleThenThePendingUpdateShows()
    {
        Serve("1.1.0");
        PlayerPrefs.SetString(DataEvents.Data_player_offline_time, (TimeManger.OnAtGameTime() - 300 - 7200).ToString());
        Launch();
        // A pending update notice waits until the offline panel closes, so the two never show
        // together.
        Assert.False(Shown("UpdatePanel"));
        Run("click btn_ads");
        // The ad pays double the offline amount: 2 × 35 = 70.
        Assert.Equal(70, Gold);
        Assert.False(Shown("OfflinePanel"));
        Assert.True(Shown("UpdatePanel"));
        // Only the update panel is now open, so exactly one mask remains.
        Assert.Equal(1, Masks);
    }

    [Fact]
    public void UpdateNoticeShowsOnceWithTheServersText()
    {
        Serve("1.1.0");
        Menu();
        Assert.True(Shown("UpdatePanel"));
        Assert.Equal("New in 1.1.0", UI("txt_update").text);
        Run("click btn_update");
        // The update button opens the store address served by the update server and closes the
        // notice.
        Assert.Contains("OpenURL: https://store.example/tuoluo", Output);
        Assert.False(Shown("UpdatePanel"));
        Assert.Equal(0, Masks);
        // Returning from the shop must not show the notice again, because it appears only once.
        Run("click btn_shop", "click btn_back", "wait 0.1");
        Assert.True(Shown("MainPanel"));
        Assert.False(Shown("UpdatePanel"));
    }

    [Theory]
    [InlineData("1.0.1", true)]
    [InlineData("0.9.9", false)]
    [InlineData("1.0", false)]
    public void UpdateIsOfferedOnlyForANewerVersion(string serverVersion, bool offered)
    {
        Serve(serverVersion);
        Menu();
        Assert.Equal(offered, Shown("UpdatePanel"));
        // Close is clicked in every case, and no mask is left afterward.
        Run("click btn_close");
        Assert.False(Shown("UpdatePanel"));
        Assert.Equal(0, Masks);
    }

    [Fact]
    public void UpdateServerDownIsOnlyLogged()
    {
        // With no update server answering, the failure is only logged, and the menu stays usable.
        Menu();
        Assert.Contains("error is login:", Output);
        Assert.False(Shown("UpdatePanel"));
    }

    [Fact]
    public void PopUpsSitOverTheMenuBehindAMask()
    {
        Menu();
        Run("click btn_set");
        Assert.True(Shown("MainPanel"));
        Assert.True(Shown("SetPanel"));
        Assert.Equal(1, Masks);
        // The mask under the settings panel blocks the start button, so no loading screen appears.
        Run("click btn_start");
        Assert.Contains("btn_start is covered by MaskPanel", Output);
        Assert.False(Shown("GameLoadPanel"));
        Run("click btn_back", "click btn_gold");
        Assert.True(Shown("AddPanel"));
        Assert.Equal(1, Masks);
        Run("click btn_back");
        Assert.False(Shown("AddPanel"));
        Assert.Equal(0, Masks);
    }

    [Fact]
    public void GuidesShowOnceWithTheirTextAndMarker()
    {
        Launch();
        GuidePanel guide = OnRoot("Main").OfType<GuidePanel>().Single();
        // The first guide points at the start button and places its marker at the same position.
        Assert.Equal("点击“对战”，开始游戏", guide.GetChild("txt").text);
        Assert.Equal(UI("btn_start").position, guide.GetChild("btn").position);
        // The first click only dismisses the guide, which covers the start button. A second click
        // is needed to start the game.
        Run("click btn_start");
        Assert.Contains("btn_start is covered by Main", Output);
        Assert.False(Shown("GameLoadPanel"));
        Assert.True(guide.isDisposed);
        Run("click btn_start", "wait 2.2");
        guide = OnRoot("Main").OfType<GuidePanel>().Single();
        Assert.Equal("通过虚拟摇杆来移动陀螺", guide.GetChild("txt").text);
        // The second guide appears 2.2 seconds into the game, with its marker offset by (100, 100)
        // from the joystick.
        Assert.Equal(UI("joystick").position + new Vector3(100, 100, 0), guide.GetChild("btn").position);
        Restart();
        // Each guide is remembered once shown, so after a restart no guide appears.
        Assert.Empty(OnRoot("Main").OfType<GuidePanel>());
    }

    [Fact]
    public void TipIsCentredAndDisposesItselfWhenItsTransitionEnds()
    {
        Menu();
        // Scene row 3 is locked until level 10, which produces a tip.
        Run("click btn_shop", "click shop_scene_list 3");
        TipBoxUI tip = OnRoot("Main").OfType<TipBoxUI>().Single();
        Assert.Equal("10 级解锁场景", tip.GetChild("txt").text);
        Assert.Equal(new Vector3(240, 900, -1000), tip.position);
        // The tip disposes itself when its transition ends, which is within 1.6 seconds.
        Run("wait 1.6");
        Assert.True(tip.isDisposed);
        Assert.Empty(OnRoot("Main").OfType<TipBoxUI>());
    }

    [Fact]
    public void EscapeTwiceWithinHalfASecondQuits()
    {
        Menu();
        // Presses 0.6 seconds apart are more than half a second apart, so they do not quit.
        Run("key Escape", "wait 0.6", "key Escape");
        Assert.False(Engine.quitRequested);
        // A third press right after the second falls inside the half-second window. The command
        // returns false, and quitting is requested.
        Assert.False(player.Command("key Escape"));
        Assert.True(Engine.quitRequested);
    }
}
