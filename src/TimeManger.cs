/*
 * Converts clock time into seconds since 1970 for saving, computes offline gold from the saved
 * time, and formats countdowns. The offline time is saved 300 s ahead of now. `OnGetOfflineMoney`
 * later turns that string back into a `DateTime` and pays by tiered hourly rates through
 * `OnChangeMoney`.
 */
using System;
using UnityEngine;

public static class TimeManger
{
    public static void OnResetOfflineTime()
    {
        TimeSpan ts = DateTime.Now - TimeZone.CurrentTimeZone.ToLocalTime(new DateTime(1970, 1, 1));
        // The +300 makes the measured offline time 300 s shorter. For example, 1200 s away
        // measures 900 s, which is not above 900, so it pays nothing.
        long timestamp = (long)ts.TotalSeconds + 300;

        PlayerPrefs.SetString(DataEvents.Data_player_offline_time, timestamp.ToString());
    }

    public static long OnAtGameTime()
    {
        TimeSpan ts = DateTime.Now - TimeZone.CurrentTimeZone.ToLocalTime(new DateTime(1970, 1, 1));
        long timestamp = (long)ts.TotalSeconds + 300;

        return timestamp;
    }

    public static long OnGetActionTime()
    {
        // `Date` truncates to midnight, giving the seconds at the start of today.
        TimeSpan ts = DateTime.Now.Date - TimeZone.CurrentTimeZone.ToLocalTime(new DateTime(1970, 1, 1));
        return (long)ts.TotalSeconds;
    }

    public static int OnGetOfflineMoney(string dt)
    {
        DateTime dateTimeStart = TimeZone.CurrentTimeZone.ToLocalTime(new DateTime(1970, 1, 1));
        // Appending seven zeros multiplies seconds by 10^7 to get ticks of 100 ns, for example
        // `"60"` becomes 600000000 ticks = 60 s. A non-numeric string throws.
        long lTime = long.Parse(dt + "0000000");
        TimeSpan toNow = new TimeSpan(lTime);
        DateTime dateTimeNew = dateTimeStart.Add(toNow);
        var _time = DateTime.Now - dateTimeNew;

        // Caps at 86400 s, one day.
        int _totalOfflineTimeSeconds = (int)(_time.TotalSeconds) > 86400 ? 86400 : (int)(_time.TotalSeconds); //离线时间:如果大于24小时        

        // Pays only above 900 s. The rate is the `SuccessGold` of the current level's config.
        if (_totalOfflineTimeSeconds > 900)
        {
            int _perMinuteMoney = DataManager.LeveLBases_cfg[PlayerPrefs.GetInt(DataEvents.Data_game_level)].SuccessGold;
            return OnChangeMoney(_totalOfflineTimeSeconds, _perMinuteMoney);
        }

        return 0;
    }

    /// <summary>
    /// `syMoney` is treated as gold per hour. Minutes up to 60 pay 40%, 60–120 pay 30%, 120–180 pay
    /// 20%, and beyond 180 pay 10%. Example: 150 minutes at 600 gives 0.2×300 + 0.3×600 + 0.4×600 =
    /// 60 + 180 + 240 = 480.
    /// </summary>
    public static int OnChangeMoney(int totalSeconds, int syMoney)
    {
        // Integer division runs before the conversion to float, so partial minutes are dropped,
        // for example 119 s counts as 1 minute.
        float totalMinute = totalSeconds / 60;
        Debug.Log("<color=red>totalMinute = </color>" + totalMinute + "     syMoney=" + syMoney);
        totalMinute = totalMinute > 1440 ? 1440 : totalMinute;

        int _totalMoney = 0;

        // The top band covers everything above 180 minutes, up to the 1440 clamp. Each band pays
        // for the minutes above its threshold.
        if (totalMinute > 180)
        {
            _totalMoney += (int)(0.1f * ((totalMinute - 180) * syMoney / 60));
            totalMinute = 180;
        }

        if (totalMinute > 120 && totalMinute <= 180)
        {
            _totalMoney += (int)(0.2f * ((totalMinute - 120) * syMoney / 60));
            totalMinute = 120;
        }

        if (totalMinute > 60 && totalMinute <= 120)
        {
            _totalMoney += (int)(0.3f * ((totalMinute - 60) * syMoney / 60));
            totalMinute = 60;
        }

        // Zero minutes skips every band and returns 0.
        if (totalMinute > 0 && totalMinute <= 60)
        {
            _totalMoney += (int)(0.4f * (totalMinute * syMoney / 60));
        }

        return _totalMoney;
    }

    public static string OnDaoJiShi(int seconds)
    {
        // Both stamps read UTC now, so the difference is about `seconds`, cast to int. A value of
        // zero or less returns an empty string.
        int _times = (int)(GetLiftTimes(seconds) - GetTimeStamp());
        if (_times > 0)
        {
            return " " + parseTimeSeconds(_times, 0);
        }
        return string.Empty;
    }

    /// <summary>
    /// 获取当前时间UnitTime
    /// </summary>
    /// <returns></returns>
    public static double GetTimeStamp()
    {
        // This stamp uses UTC, unlike `OnAtGameTime`, which uses the local clock.
        System.DateTime dt1970 = new System.DateTime(1970, 1, 1, 0, 0, 0);
        System.TimeSpan ts = System.DateTime.UtcNow - dt1970;
        return ts.TotalSeconds;
    }

    /// <summary>
    /// 获取生命时间节点
    /// </summary>
    /// <param name="seconds"></param>
    /// <returns></returns>
    public static double GetLiftTimes(int seconds)
    {
        System.DateTime dt1970 = new System.DateTime(1970, 1, 1, 0, 0, 0);
        System.TimeSpan ts = System.DateTime.UtcNow - dt1970;
        return ts.TotalSeconds + seconds;
    }

    /// <summary>
    /// 获取当前周日期
    /// </summary>
    /// <returns></returns>
    public static int GetWeekDay()
    {
        // `DayOfWeek` casts Sunday to 0 through Saturday to 6.
        return (int)System.DateTime.Now.DayOfWeek;
    }

    /// <summary>
    /// 时间转换格式
    /// </summary>
    /// <param name="t"></param>
    /// <param name="type">0:00::0  1:0day0hour0minute</param>
    /// <returns></returns>
    public static string parseTimeSeconds(int t, int type)
    {
        string str = "";
        int h, m, s, d;
        // For a day or more, type 0 folds days into hours without padding. For example, 90061
        // gives `"25:1:1"`, and type 1 gives `"1day1hour1minute"`. Below an hour, `type` is
        // ignored and mm:ss is used, for example 125 gives `"02:05"`.
        if (t >= 86400)
        {
            d = System.Convert.ToInt16(t / 86400);
            h = System.Convert.ToInt16((t % 86400) / 3600);
            m = System.Convert.ToInt16(((t % 86400) % 3600) / 60);
            s = System.Convert.ToInt16(((t % 86400) % 3600) % 60);
            if (type == 0)
            {
                str = (h + d * 24) + ":" + m + ":" + s + "";
            }
            else
                str = d + "day" + h + "hour" + m + "minute";
        }
        else if (t >= 3600)
        {
            // Example: 3725 gives `"01:02:05"` for type 0.
            h = System.Convert.ToInt16(t / 3600);
            m = System.Convert.ToInt16((t % 3600) / 60);
            s = System.Convert.ToInt16((t % 3600) % 60);

            if (type == 0)
            {
                str = h.ToString("00") + ":" + m.ToString("00") + ":" + s.ToString("00") + "";
            }
            else
                str = h + "hour" + m + "minute";
        }
        else if (t >= 60)
        {
            m = System.Convert.ToInt16(t / 60);
            s = System.Convert.ToInt16(t % 60);

            str = m.ToString("00") + ":" + s.ToString("00") + "";
        }
        else
        {
            s = System.Convert.ToInt16(t);
            str = "00:" + s.ToString("00") + "";
        }
        return str;
    }

}
