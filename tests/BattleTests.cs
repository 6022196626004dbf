// Jobs of the battle side, played through the start: the versus screen and HUD, joystick, skills, the boss and the chest, results, revive, camera keys, head bar.
using System.Linq;
using FairyGUI;
using UnityEngine;
using Xunit;

/// <summary>
/// Plays the battle through GameTest's harness, with each fact starting from Menu or Battle. Each
/// one drives the game with Run commands (click, tap, touch, move, release, key, wait), sometimes
/// sets fields or calls skill methods directly, and then checks UI objects found by name, the saved
/// Level and Gold, Player and Boss components, and the captured console Output. Waits are timed to
/// the game's cooldowns and delays, so changing a wait can move an assertion to the wrong side of a
/// timer.
/// </summary>
public class BattleTests : GameTest
{
    /// <summary>
    /// Gives the component of the button named btn_skill_ plus the name. Its "lock" child is
    /// visible while the skill is locked. Its "n3" image fill reads 0 when the skill is ready and 1
    /// right after it starts or while it is cooling down.
    /// </summary>
    static GComponent Skill(string name) => UI("btn_skill_" + name).asCom;
    /// <summary>
    /// Top and BossTop look the component up again on every read, so they follow whatever Player
    /// and Boss PlayerManager holds at that moment.
    /// </summary>
    static TuoLuoItem Top => Player.GetComponent<TuoLuoItem>();
    static TuoLuoBossItem BossTop => Boss.GetComponent<TuoLuoBossItem>();

    [Fact]
    public void StartShowsTheVersusScreenThenTheHud()
    {
        // Marks the joystick guide as seen before Menu, as StartBattle does, but this test clicks
        // btn_start itself.
        PlayerPrefs.SetInt(GuideEvents.Fire_Joy_guide, 1);
        Menu();
        Run("click btn_start");
        Assert.True(Shown("GameLoadPanel"));
        Assert.Equal("ui://Res_Common/TuoLuo1", UI("left").asLoader.url);
        Assert.Equal("ui://Res_Common/Boss1", UI("right").asLoader.url);
        Run("wait 2.2");
        Assert.False(Shown("GameLoadPanel"));
        Assert.True(Shown("GameFirePanel"));
        Assert.Equal("1", UI("txt_level").text);
        // On the HUD the left text and bar follow the boss (60 blood at level 1) and the right
        // ones follow the player's top (100). The versus screen's loaders put TuoLuo1 on the left,
        // and later tests confirm this split.
        Assert.Equal("60", UI("left_blood").text);
        Assert.Equal("100", UI("right_blood").text);
        Assert.Equal(100, UI("left_bar").asProgress.value);
        Assert.Equal(100, UI("right_bar").asProgress.value);
        Assert.Equal("ui://Res_Common/Boss1", UI("btn_left_icon").icon);
        Assert.True(Skill("hudun").GetChild("lock").visible);
        Assert.False(Skill("zhuanlun").GetChild("lock").visible);
        // At the start pugong is ready (fill 0) while zhuanlun is still cooling (fill 1).
        Assert.Equal(0, Skill("pugong").GetChild("n3").asImage.fillAmount);
        Assert.Equal(1, Skill("zhuanlun").GetChild("n3").asImage.fillAmount);
        // The start of level 1 reaches analytics as game_status=0.
        Assert.Contains("Umeng: um_plus_game_level game_level=1, game_status=0", Output);
        Run("wait 1.5");
        Assert.Contains("开始战斗", Output);
    }

    [Fact]
    public void JoystickTurnsAndPushesTheTopAndOpensItsGuidesOnce()
    {
        Menu();
        Run("click btn_start", "wait 2.2");
        // The joystick guide opens because Fire_Joy_guide is not set here; Menu leaves both guide
        // prefs unset.
        Assert.Equal("通过虚拟摇杆来移动陀螺", OnRoot("Main").OfType<GuidePanel>().Single().GetChild("txt").text);
        // Moving the boss to z 50 keeps any contact from changing the player's motion while the
        // joystick is tested.
        Boss.transform.position = new Vector3(0, 0, 50);
        // The tap closes the open guide. Dragging 200 px to the right of the touch point turns the
        // top to a yaw of 90, which n9 shows as text, and pushes it along +x.
        Run("tap", "touch joystick_touch 270 1600", "move 470 1600", "wait 0.5");
        Assert.Equal(90, Player.transform.eulerAngles.y, 1);
        Assert.True(Player.GetComponent<Rigidbody>().velocity.x > 1);
        Assert.Equal("90", UI("n9").text);
        // About 1.1 s after the push, the second guide opens with its btn placed over
        // btn_skill_pugong.
        Run("wait 0.6");
        GuidePanel guide = OnRoot("Main").OfType<GuidePanel>().Single();
        Assert.Equal("靠近敌方陀螺时，点击普通攻击\n通过技能打败敌方陀螺", guide.GetChild("txt").text);
        Assert.Equal(UI("btn_skill_pugong").position, guide.GetChild("btn").position);
        Run("release", "wait 0.4");
        // After release the joystick sits at 220, 1550 while the top keeps some speed along x.
        Assert.Equal(220, UI("joystick").x, 1);
        Assert.Equal(1550, UI("joystick").y, 1);
        Assert.True(Player.GetComponent<Rigidbody>().velocity.x > 0);
        // Tap closes the second guide. A drag 200 px straight up turns the yaw to 0, and no guide
        // opens again.
        Run("tap", "touch joystick_touch 270 1600", "move 270 1400", "wait 1.2");
        Assert.Equal(0, Player.transform.eulerAngles.y, 1);
        Assert.Empty(OnRoot("Main").OfType<GuidePanel>());
    }

    [Fact]
    public void SkillsFireOnlyWhenReadyAndUnlocked()
    {
        Battle();
        // The boss is moved far away so no hit or contact ends a skill early.
        Boss.transform.position = new Vector3(0, 0, 50);
        Run("click btn_skill_pugong");
        Assert.True(PlayerManager.Instance.isActionPuGong);
        Assert.True(Player.transform.Find("wofang_pugong(Clone)").gameObject.activeSelf);
        Run("wait 0.1");
        // While pugong cools, its button's soundVolumeScale reads 0, and it reads 0.2 once the
        // skill is ready again.
        Assert.Equal(0, UI("btn_skill_pugong").asButton.soundVolumeScale);
        // The second pugong click falls within its cooldown and logs the line checked next. hudun
        // is locked at level 1, and zhuanlun has not cooled yet, so neither starts.
        Run("click btn_skill_pugong", "click btn_skill_hudun", "click btn_skill_zhuanlun");
        Assert.Contains("普通攻击 没有冷却好", Output);
        Assert.False(PlayerManager.Instance.isActionHuDun);
        Assert.False(PlayerManager.Instance.isActionXuanZhuan);
        // About 2.2 s after the click, pugong has ended and is ready again.
        Run("wait 2.1");
        Assert.False(PlayerManager.Instance.isActionPuGong);
        Assert.Equal(0.2f, UI("btn_skill_pugong").asButton.soundVolumeScale);
        // At about 14.2 s zhuanlun is ready, while dazhao stays at 0 because it is still locked at
        // level 1.
        Run("wait 12");
        Assert.Equal(0.2f, UI("btn_skill_zhuanlun").asButton.soundVolumeScale);
        Assert.Equal(0, UI("btn_skill_dazhao").asButton.soundVolumeScale);
        Run("click btn_skill_zhuanlun", "click btn_skill_dazhao");
        Assert.True(PlayerManager.Instance.isActionXuanZhuan);
        Assert.False(PlayerManager.Instance.isActionDaZhao);
        // Starting zhuanlun puts its fill back to 1. The run ends within 0.8 s.
        Assert.Equal(1, Skill("zhuanlun").GetChild("n3").asImage.fillAmount, 1);
        Run("wait 0.8");
        Assert.False(PlayerManager.Instance.isActionXuanZhuan);
        Player.transform.position = new Vector3(5, 0, 5);
        Player.transform.eulerAngles = new Vector3(0, 90, 0);
        // Calling OnDaZhao directly skips the lock. The flash effect takes the top's yaw of 90 set
        // just before the call.
        PlayerManager.Instance.OnDaZhao();
        Assert.Equal(90, Player.transform.Find("shanxian(Clone)").eulerAngles.y, 1);
    }

    [Fact]
    public void ShieldUnlocksAtItsLevelWhileTheUltimateStaysLockedBelowItsOwn()
    {
        // At saved level 2, hudun is unlocked and dazhao is still locked.
        PlayerPrefs.SetInt(DataEvents.Data_game_level, 2);
        Battle();
        Assert.False(Skill("hudun").GetChild("lock").visible);
        Assert.True(Skill("dazhao").GetChild("lock").visible);
        Boss.transform.position = new Vector3(0, 0, 50);
        // A 14 s wait lets every cooldown finish. The hudun run then lasts under 3.1 s.
        Run("wait 14");
        Run("click btn_skill_hudun", "click btn_skill_dazhao");
        Assert.True(PlayerManager.Instance.isActionHuDun);
        Assert.False(PlayerManager.Instance.isActionDaZhao);
        Run("wait 3.1");
        Assert.False(PlayerManager.Instance.isActionHuDun);
    }

    [Fact]
    public void BossFightHitsShowNumbersRecolourBarsShakeAndRingOutWins()
    {
        Battle();
        Run("wait 0.6");
        // Within 0.6 s the boss has turned to a yaw between 90 and 270.
        Assert.InRange(Boss.transform.eulerAngles.y, 90, 270);
        // A contact at player speed 3 takes the boss from 60 to 50 and leaves the player at 100. A
        // "bloodui" number reads -10, and the left bar falls to 100 * 50 / 60 ≈ 83.33.
        Collide(3, 0);
        Assert.Equal(50, BossTop.blood);
        Assert.Equal(100, Top.blood);
        Assert.Contains(OnRoot("bloodui"), n => n.asCom.GetChild("title").text == "-10");
        Assert.Equal(100 * 50 / 60f, (float)UI("left_bar").asProgress.value, 2);
        Assert.Contains("Vibration: vibrate", Output);
        // Dropping the boss to y -16 is a ring-out. Within 0.1 s its blood is 0, it is
        // deactivated, the left bar turns red and the fight state is SUCCESS.
        Boss.transform.position = new Vector3(0, -16, 0);
        Run("wait 0.1");
        Assert.Equal(0, BossTop.blood);
        Assert.False(Boss.activeSelf);
        Assert.Equal(Color.red, UI("left_bar").asCom.GetChild("bar").asImage.color);
        Assert.Equal(GameOverState.SUCCESS, GameFirePanel.Instace._gameOverState);
    }

    [Fact]
    public void ContactDamageGoesBySpeedAndSkillsAndAShieldBlocksIt()
    {
        Battle();
        // Contact damage traced from boss 60 and player 100. Player at 3 with the boss still gives
        // the boss -10. Both still gives boss -10 and player -2. Boss at 3 with the player still
        // gives player -2 only.
        Collide(3, 0);
        Assert.Equal((50f, 100f), (BossTop.blood, Top.blood));
        Collide(0, 0);
        Assert.Equal((40f, 98f), (BossTop.blood, Top.blood));
        Collide(0, 3);
        Assert.Equal((40f, 96f), (BossTop.blood, Top.blood));
        // With the boss's hudun set and the player's pugong running, a fast contact hurts neither
        // side.
        BossTop.isActionHuDun = true;
        Run("click btn_skill_pugong");
        Collide(3, 0);
        Assert.Equal((40f, 96f), (BossTop.blood, Top.blood));
        BossTop.isActionHuDun = false;
        PlayerManager.Instance.isActionPuGong = false;
        // Once the player's pugong is cleared and the boss's is set, a still contact costs the
        // player 15 (96 to 81) and the boss nothing.
        BossTop.isActionPuGong = true;
        Collide(0, 0);
        Assert.Equal((40f, 81f), (BossTop.blood, Top.blood));
    }

    [Fact]
    public void BossRollsSkillsByItsLevelConfigAndSpinTriggersHit()
    {
        Battle();
        Boss.transform.position = Player.transform.position + new Vector3(0, 0, 0.45f);
        // The boss starts 0.45 ahead of the player. At the default DZ_GL of entry 1 of
        // LeveLBases_cfg this call does not start the spin, but with DZ_GL at 100 it does.
        BossTop.autoOpenXuanZhuan();
        Assert.False(BossTop.isActionXuanZhuan);
        DataManager.LeveLBases_cfg[1].DZ_GL = 100;
        BossTop.autoOpenXuanZhuan();
        Assert.True(BossTop.isActionXuanZhuan);
        Run("wait 0.1");
        // The boss's spin costs the player 5 within 0.1 s, and the player's spin then takes the
        // boss from 60 to 35.
        Assert.Equal(95, Top.blood);
        PlayerManager.Instance.OnXuanZhuan();
        Run("wait 0.1");
        Assert.Equal(35, BossTop.blood);
    }

    [Fact]
    public void ChestDropsTakesHitsAndDiesIntoCoinsAndAWin()
    {
        // Saved level 4 builds a chest (BaoXiangItem) with 200 blood in the Boss slot. It stands
        // at y 0 after 1 s.
        PlayerPrefs.SetInt(DataEvents.Data_game_level, 4);
        Battle();
        BaoXiangItem chest = Boss.GetComponent<BaoXiangItem>();
        Assert.Equal(200, chest.blood);
        Run("wait 1");
        Assert.Equal(0, Boss.transform.position.y);
        // A speed-3 contact costs the chest 10 and a spin costs it 25 (200 to 190 to 165). The
        // left text follows each hit.
        Collide(3, 0);
        Assert.Equal(190, chest.blood);
        Assert.Equal("190", UI("left_blood").text);
        Player.transform.position = Boss.transform.position - new Vector3(0, 0, 0.5f);
        PlayerManager.Instance.OnXuanZhuan();
        Run("wait 0.1");
        Assert.Equal(165, chest.blood);
        Assert.Equal("165", UI("left_blood").text);
        // The 0.7 s wait lets the spin end before the final contact.
        Run("wait 0.7");
        chest.blood = 5;
        // A 10-point hit on 5 blood stops the chest at 0 and enables its Animator.
        Collide(3, 0);
        Assert.Equal(0, chest.blood);
        Assert.True(Boss.GetComponent<Animator>().enabled);
        // Coins appear 1.6 s after the kill, and the results panel appears 1.5 s after that.
        Run("wait 1.6");
        Assert.True(Boss.transform.Find("jinbi(Clone)").gameObject.activeSelf);
        Assert.False(Shown("GameOverPanel"));
        Run("wait 1.5");
        Assert.True(Shown("GameOverPanel"));
        // Winning level 4 pays 125 gold and saves level 5.
        Assert.Equal("125", UI("txt_gold").text);
        Assert.Equal(5, Level);
    }

    [Fact]
    public void ASpinThatEmptiesTheChestKillsItOnceIntoCoinsAndAWin()
    {
        PlayerPrefs.SetInt(DataEvents.Data_game_level, 4);
        Battle();
        BaoXiangItem chest = Boss.GetComponent<BaoXiangItem>();
        Run("wait 1");
        chest.blood = 5;
        Player.transform.position = Boss.transform.position - new Vector3(0, 0, 0.5f);
        // A 25-point spin on 5 blood empties the chest in one hit.
        PlayerManager.Instance.OnXuanZhuan();
        Run("wait 0.1");
        Assert.Equal(0, chest.blood);
        Assert.True(Boss.GetComponent<Animator>().enabled);
        Run("wait 0.7");
        // A second spin 0.7 s later logs the counted line only once in all, so the empty chest is
        // not killed twice.
        PlayerManager.Instance.OnXuanZhuan();
        Run("wait 0.1");
        Assert.Equal(1, Count(Output, "开始旋转伤害"));
        Run("wait 0.8");
        Assert.True(Boss.transform.Find("jinbi(Clone)").gameObject.activeSelf);
        Run("wait 1.5");
        Assert.True(Shown("GameOverPanel"));
    }

    [Fact]
    public void WaitingWinsLevelOneThenResultsPayAndTheNextLevelIsBuilt()
    {
        Battle();
        // Forty seconds of waiting alone ends level 1 in a win that pays 50 gold.
        Run("wait 40");
        Assert.True(Shown("GameOverPanel"));
        Assert.Equal("50", UI("txt_gold").text);
        GComponent bar = UI("bar").asCom;
        // The results bar reads 25 with gou1 shown, level1 hidden and level4 labelled "4".
        Assert.Equal(25, bar.asProgress.value);
        Assert.True(bar.GetChild("gou1").visible);
        Assert.False(bar.GetChild("level1").visible);
        Assert.Equal("4", bar.GetChild("level4").text);
        Assert.Equal("ui://Res_Common/icon_shengli", UI("icon").asLoader.url);
        // Level 2 is already saved on the results panel, with timeScale back at 1.
        Assert.Equal(2, Level);
        Assert.Equal(1, Time.timeScale);
        // After btn_back the menu is rebuilt for level 2 with Boss2 and the camera at y 3. Winning
        // level 1 shows no fullscreen video.
        Run("click btn_back", "wait 1.2");
        Assert.Equal(50, Gold);
        Assert.True(Shown("MainPanel"));
        Assert.Equal(0, Masks);
        Assert.Equal("2", UI("txt_level").text);
        Assert.Equal("Boss2(Clone)", Boss.name);
        Assert.Equal(3, Camera.main.transform.position.y, 1);
        Assert.DoesNotContain("fullscreen video shown", Output);
    }

    [Fact]
    public void ResultsAdDoublesTheGoldAndEveryThirdLevelWonEndsWithAFullscreenAd()
    {
        PlayerPrefs.SetInt(DataEvents.Data_game_level, 3);
        Battle();
        // A ring-out wins saved level 3.
        Boss.transform.position = new Vector3(0, -16, 0);
        Run("wait 3");
        Assert.True(Shown("GameOverPanel"));
        // btn_ads brings Gold to 200, and because level 3 is a third level won, the fullscreen
        // video is shown.
        Run("click btn_ads");
        Assert.Equal(200, Gold);
        Assert.Contains("fullscreen video shown", Output);
    }

    [Fact]
    public void FirstDeathOffersARevive_TheSecondEndsInALoss()
    {
        Battle();
        // With blood 1, a boss contact at speed 3 costs 2 and kills the player's top.
        Top.blood = 1;
        Collide(0, 3);
        Run("wait 1");
        Assert.True(Shown("GameFuHuoPanel"));
        // One second after the death, the revive panel's number reads 4.
        Assert.Equal("4", UI("number").text);
        Run("click btn_fuhuo");
        Assert.False(Shown("GameFuHuoPanel"));
        Assert.True(Shown("GameFirePanel"));
        // Reviving restores 60 blood, not the full 100, and leaves no panel mask behind.
        Assert.Equal(60, Top.blood, 3);
        Assert.Equal("60", UI("right_blood").text);
        Assert.Equal(0, Masks);
        // The second death opens no revive panel and ends in a loss that pays 10 gold and keeps
        // level 1. A fullscreen video is shown here too.
        Top.blood = 1;
        Collide(0, 3);
        Run("wait 3");
        Assert.False(Shown("GameFuHuoPanel"));
        Assert.True(Shown("GameOverPanel"));
        Assert.Equal("10", UI("txt_gold").text);
        Assert.Equal("ui://Res_Common/icon_shibai", UI("icon").asLoader.url);
        Run("click btn_back");
        Assert.Equal(1, Level);
        Assert.Equal(10, Gold);
        Assert.Contains("fullscreen video shown", Output);
        Assert.Equal(0, Masks);
    }

    [Fact]
    public void AReshownReviveStillRevivesAndATimeoutEndsInALoss()
    {
        Battle();
        Top.blood = 1;
        Collide(0, 3);
        // btn_fuhuo, btn_failed and btn_fuhuo again still revive to 60 and close the panel.
        Run("click btn_fuhuo", "click btn_failed", "click btn_fuhuo");
        Assert.False(Shown("GameFuHuoPanel"));
        Assert.Equal(60, Top.blood, 3);
        // btn_failed followed by a 6 s wait ends in a FAILED state, with one panel mask still
        // counted.
        Run("click btn_failed", "wait 6");
        Assert.True(Shown("GameOverPanel"));
        Assert.Equal(GameOverState.FAILED, GameFirePanel.Instace._gameOverState);
        Assert.Equal(1, Masks);
    }

    [Fact]
    public void KeysMoveAndShakeTheCameraAndShakeAChest()
    {
        PlayerPrefs.SetInt(DataEvents.Data_game_level, 4);
        Menu();
        // Key M starts the battle straight from the menu, and its start line is logged within 1.6
        // s.
        Run("key M", "wait 1.6");
        Assert.Contains("开始战斗", Output);
        Vector3 pose = Camera.main.transform.position;
        Assert.Equal(new Vector3(0, 2, -3.5f), pose);
        // Key E moves the camera from (0, 2, -3.5) and logs a vibration. Key D turns the level 4
        // chest.
        Run("key E");
        Assert.NotEqual(pose, Camera.main.transform.position);
        Assert.Contains("Vibration: vibrate", Output);
        Vector3 chest = Boss.transform.eulerAngles;
        Run("key D");
        Assert.NotEqual(chest, Boss.transform.eulerAngles);
    }

    [Fact]
    public void HeadBarFollowsAWorldPointAndStaysOnScreen()
    {
        Battle();
        Vector3 screen = Camera.main.WorldToScreenPoint(Vector3.zero);
        // SetTipsPos puts the HeadBar at the world point's screen x and at 1920 minus screen y
        // plus 50.
        GameFirePanel.Instace.SetTipsPos(Vector3.zero);
        GButton bar = OnRoot("HeadBar").Single().asButton;
        Assert.Equal("100", bar.title);
        Assert.Equal(screen.x, bar.x, 1);
        Assert.Equal(1920 - screen.y + 50, bar.y, 1);
        // Points off to the sides clamp x to 200 on the left and 880 on the right. The same single
        // HeadBar is moved each time, not added again.
        GameFirePanel.Instace.SetTipsPos(new Vector3(-100, 0, 1));
        Assert.Equal(200, bar.x);
        GameFirePanel.Instace.SetTipsPos(new Vector3(100, 0, 1));
        Assert.Equal(880, bar.x);
        Assert.Single(OnRoot("HeadBar"));
    }
}
