// Jobs of the game's helpers and services: gold text, time and offline bands, the two-key dictionary, sound effects, ads and analytics, the prototype scene, messages.
using System;
using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>
/// Tests the game's static helpers and services, each fact on a fresh GameTest. Some facts call
/// helpers with no game running: gold text, time text and stamps, offline pay and the two-key
/// dictionary. The others first Launch or open the Menu and then check sounds, ads and analytics,
/// the prototype scene and Messenger listeners. Most results are checked either against fixed
/// values or against lines in the captured Output.
/// </summary>
public class HelperTests : GameTest
{
    [Fact]
    public void GoldNumbersGetUnitSuffixesWithOneDecimalCut()
    {
        // Values up to 1000 stay as they are. Above that, units of k, m, b and t follow, then aa,
        // ab, ac, ad and ae. The decimal is cut, not rounded (1999999 gives 1.9m), and anything
        // past the ae range stays at 999.9ae.
        string[,] cases =
        {
            { "-5", "-5" }, { "1000", "1000" }, { "12345", "12.3k" }, { "1999999", "1.9m" }, { "2500000000", "2.5b" },
            { "7000000000001", "7.0t" }, { "1500000000000000", "1.5aa" }, { "1000000000000000001", "1.0ab" },
            { "33000000000000000000000", "33.0ac" }, { "4000000000000000000000001", "4.0ad" },
            { "999999999999999999999999999999", "999.9ae" }, { "1000000000000000000000000000001", "999.9ae" }
        };
        for (int i = 0; i < cases.GetLength(0); i++)
        {
            Assert.Equal(cases[i, 1], MathChange.OnChangeGlodNumber(cases[i, 0]));
        }
    }

    [Fact]
    public void TimeHelpersFormatCountdownsAndStamps()
    {
        // The second argument picks the style: 7205 s gives "02:00:05" in one style and
        // "2hour0minute" in the other.
        Assert.Equal("00:05", TimeManger.parseTimeSeconds(5, 0));
        Assert.Equal("01:30", TimeManger.parseTimeSeconds(90, 1));
        Assert.Equal("02:00:05", TimeManger.parseTimeSeconds(7205, 0));
        Assert.Equal("2hour0minute", TimeManger.parseTimeSeconds(7205, 1));
        // Past a day, the first style counts hours beyond 24 without padding the minutes or
        // seconds (93605 s gives "26:0:5").
        Assert.Equal("26:0:5", TimeManger.parseTimeSeconds(93605, 0));
        Assert.Equal("1day2hour0minute", TimeManger.parseTimeSeconds(93605, 1));
        // Either value is accepted because a second may tick during the call.
        Assert.Contains(TimeManger.OnDaoJiShi(90), new[] { " 01:30", " 01:29" });
        Assert.Equal("", TimeManger.OnDaoJiShi(0));
        Assert.Equal((int)DateTime.Now.DayOfWeek, TimeManger.GetWeekDay());
        // OnAtGameTime equals OnGetActionTime plus today's seconds since midnight plus 300, within
        // one second.
        Assert.InRange(TimeManger.OnAtGameTime() - 300 - TimeManger.OnGetActionTime() - (long)DateTime.Now.TimeOfDay.TotalSeconds, -1, 1);
        TimeManger.OnResetOfflineTime();
        // OnResetOfflineTime saves the current OnAtGameTime as the offline stamp.
        Assert.InRange(long.Parse(PlayerPrefs.GetString(DataEvents.Data_player_offline_time)) - TimeManger.OnAtGameTime(), -1, 0);
    }

    [Fact]
    public void OfflineGoldIsPaidByBandsAfterFifteenMinutesForADayAtMost()
    {
        // Pay at rate 60 rises by bands: 30 min gives 12, 90 min 33, 150 min 48, 300 min 66 and
        // 3000 min 180.
        Assert.Equal(12, TimeManger.OnChangeMoney(30 * 60, 60));
        Assert.Equal(33, TimeManger.OnChangeMoney(90 * 60, 60));
        Assert.Equal(48, TimeManger.OnChangeMoney(150 * 60, 60));
        Assert.Equal(66, TimeManger.OnChangeMoney(300 * 60, 60));
        Assert.Equal(180, TimeManger.OnChangeMoney(3000 * 60, 60));
        DataManager.OnInitData();
        // Subtracts the 300-second offset so that the stamp lies exactly that many seconds back.
        string Ago(int seconds) => (TimeManger.OnAtGameTime() - 300 - seconds).ToString();
        // Fourteen minutes offline pays nothing. Three days pays the same as OnChangeMoney(86400,
        // 50), so longer absences are capped at one day.
        Assert.Equal(0, TimeManger.OnGetOfflineMoney(Ago(14 * 60)));
        Assert.Equal(TimeManger.OnChangeMoney(86400, 50), TimeManger.OnGetOfflineMoney(Ago(3 * 86400)));
    }

    [Fact]
    public void TwoKeyDictionaryMakesItsInnerTableOnFirstUse()
    {
        var mkd = new MultiKeyDictionary<int, string, float>();
        Assert.False(mkd.ContainsKey(1, "a"));
        // Indexing an unknown first key creates its inner table, so the assignment succeeds.
        mkd[1]["a"] = 2.5f;
        Assert.True(mkd.ContainsKey(1, "a"));
        Assert.False(mkd.ContainsKey(1, "b"));
        Assert.Equal(2.5f, mkd[1]["a"]);
    }

    [Fact]
    public void SoundEffectsPlayUnderAudiosOnlyWhileMusicPlays()
    {
        Menu();
        AudioSourceManager audio = GameManager.Instance.audioSourceManager;
        Transform audios = GameObject.Find("Audios").transform;
        // The clip plays on a new child under Audios, which is gone again after 1.1 s.
        audio.OnPlayClip(ResPath.clip_tiaotou, 0.5f);
        Assert.Equal(1, audios.childCount);
        Assert.Contains("Audio: play tiaotou at volume 0.5", Output);
        Run("wait 1.1");
        Assert.Equal(0, audios.childCount);
        // After StopAudio, OnPlayClip neither adds a child nor logs the clip.
        audio.StopAudio();
        audio.OnPlayClip(ResPath.clip_oh_no, 1);
        Assert.Equal(0, audios.childCount);
        Assert.DoesNotContain("oh_no", Output);
    }

    [Fact]
    public void AdPlacementsAndAnalyticsReachTheirServices()
    {
        Launch();
        AdsManager ads = AdsManager.Instance;
        ads.UI_ShowIntersitial();
        ads.UI_ShowFullscreenVideo();
        ads.UI_ShowBanner();
        ads.UI_HideBanner();
        ads.UI_ShowSplash();
        ads.UI_SendTestEvent();
        // Without a second argument the event is logged with the value "eventss".
        ads.Game_SendTestEvent("win");
        ads.Game_SendTestEvent("lose", "3");
        ads.OnGameStarted("2");
        ads.OnGameFinished("2");
        ads.OnGameFailed("2");
        foreach (string line in new[]
        {
            "interstitial shown", "fullscreen video shown", "banner shown at top", "banner hidden", "splash shown",
            "event test_event", "event win = eventss", "event lose = 3", "game_level=2, game_status=0",
            "game_level=2, game_status=1", "game failed at level 2", "Umeng: fail level 2"
        })
        {
            Assert.Contains(line, Output);
        }
    }

    [Fact]
    public void PrototypeComponentsDashBounceSpinAndLog()
    {
        Launch();
        Run("load prototype", "wait 0.1");
        GameObject enemy = GameObject.Find("enemy");
        // Key K sends the enemy along +z at yaw 0. Within 0.5 s it is turned to 180 at a z between
        // 1.5 and 2.1.
        Run("key K");
        Assert.Equal(0, enemy.transform.eulerAngles.y, 1);
        Assert.True(enemy.GetComponent<Rigidbody>().velocity.z > 5);
        Run("wait 0.5");
        Assert.Equal(180, enemy.transform.eulerAngles.y, 1);
        Assert.InRange(enemy.transform.position.z, 1.5f, 2.1f);
        Run("wait 0.5", "key S");
        Assert.True(enemy.GetComponent<Rigidbody>().velocity.z < 0);
        Assert.Equal(0, enemy.transform.eulerAngles.x);
        Assert.NotEqual(0, GameObject.Find("spinner").transform.eulerAngles.y);
        // anim_time is private, so reflection reads it from the spinner's AnimatorTime.
        object clip = typeof(AnimatorTime).GetField("anim_time", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(GameObject.Find("spinner").GetComponent<AnimatorTime>());
        Assert.Equal(1f, clip);
        Run("click DeviceId");
        Assert.Contains("box=4  three=3    two=2  one=1", Output);
        Assert.Equal("deviceId:", GameObject.Find("DeviceId").GetComponent<UnityEngine.UI.Text>().text);
    }

    [Fact]
    public void PanelsHearBroadcastsUntilTheyStopListeningAndShutdownClearsThemAll()
    {
        Menu();
        Messenger.Broadcast(AdsEvents.Ads_attack);
        // In the menu an Ads_attack broadcast raises the saved count to 1.
        Assert.Equal(1, PlayerPrefs.GetInt(DataEvents.Data_ads_attack_number));
        Run("click btn_shop");
        // After btn_shop the count stays at 1, and the event's table entry remains as null rather
        // than being removed. Shutdown then empties the whole table.
        Messenger.Broadcast(AdsEvents.Ads_attack);
        Assert.Equal(1, PlayerPrefs.GetInt(DataEvents.Data_ads_attack_number));
        Assert.Null(Messenger.eventTable[AdsEvents.Ads_attack]);
        Engine.Shutdown();
        Assert.Empty(Messenger.eventTable);
    }
}
