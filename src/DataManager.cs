/*
 * Loads JSON config tables from Resources into static dictionaries and seeds default `PlayerPrefs`
 * values on first launch. `OnInitData` must run once before any lookup helper such as
 * `OnGetBloodTotal` or `OnGetSkinName`, because those read the dictionaries and saved keys
 * directly. The dictionaries and `PlayerPrefs` are the shared state that `ShopPanel` and
 * `TimeManger` read.
 */
using JsonConfigs;
using System.Collections.Generic;
using MoreMountains.NiceVibrations;
using Newtonsoft.Json;
using UnityEngine;

public class DataManager
{
    #region base数值集合
    /// <summary>
    /// Filled by `OnJsonInit`. Level, gyro, skin and scene tables are keyed by `ID`, while attack
    /// and blood tables are keyed by `Number`.
    /// </summary>
    public static Dictionary<int, LeveLBase> LeveLBases_cfg = new Dictionary<int, LeveLBase>();
    public static Dictionary<int, PlayerAttactBase> PlayerAttactBases_cfg = new Dictionary<int, PlayerAttactBase>();
    public static Dictionary<int, PlayerBloodBase> PlayerBloodBases_cfg = new Dictionary<int, PlayerBloodBase>();
    public static Dictionary<int, SkinBase> SkinBase_cfg = new Dictionary<int, SkinBase>();
    public static Dictionary<int, SceneBase> SceneBase_cfg = new Dictionary<int, SceneBase>();

    public static Dictionary<int, GyroBeast> Gyroscope_cfg = new Dictionary<int, GyroBeast>();
    #endregion
    /// <summary>
    /// Intended to run once at startup. A second call throws, because `Dictionary.Add` rejects the
    /// keys already loaded.
    /// </summary>
    public static void OnInitData()
    {
        OnJsonInit();
        CountBaseData();
    }

    public static void OnVibrate()
    {
        // `PlayerPrefs.GetInt` returns 0 for a missing key, so vibration stays off until
        // `CountBaseData` seeds the flag to 1.
        if (PlayerPrefs.GetInt(DataEvents.Data_vitate_state) == 1)
        {
            MMVibrationManager.Vibrate();
        }
    }

    public static float OnGetBloodTotal()
    {
        // The saved blood number, seeded to 0, indexes `PlayerBloodBases_cfg` by `Number`. A
        // number absent from the config throws `KeyNotFoundException`.
        int pbId = PlayerPrefs.GetInt(DataEvents.Data_player_blood_number);
        return PlayerBloodBases_cfg[pbId].Blood;
    }

    public static string OnChangeGold(int gold)
    {
        // Gold is stored as a decimal string. A negative `gold` spends, for example `"120"` with
        // -20 gives `"100"`. `int.Parse` throws if the key is missing or empty, so `CountBaseData`
        // must have run first.
        int totalGold = int.Parse(PlayerPrefs.GetString(DataEvents.Data_Total_Gold)) + gold;
        PlayerPrefs.SetString(DataEvents.Data_Total_Gold, totalGold.ToString());

        return totalGold.ToString();
    }

    /// <summary>
    /// Throws `KeyNotFoundException` when `skinId` is not a loaded skin ID.
    /// </summary>
    public static string OnGetSkinName(int skinId)
    {
        return SkinBase_cfg[skinId].Name;
    }


    /// <summary>
    /// Each key is written only when absent, so an existing save is never overwritten. Skin and
    /// scene start at ID 1, and the blood, attack and ad counters start at 0.
    /// </summary>
    public static void CountBaseData()
    {
        if (!PlayerPrefs.HasKey(DataEvents.Data_Total_Gold))
        {
            PlayerPrefs.SetString(DataEvents.Data_Total_Gold, "0");
        }

        if (!PlayerPrefs.HasKey(DataEvents.Data_player_skin))
        {
            PlayerPrefs.SetInt(DataEvents.Data_player_skin, 1);
        }

        if (!PlayerPrefs.HasKey(DataEvents.Data_Select_Scene_id))
        {
            PlayerPrefs.SetInt(DataEvents.Data_Select_Scene_id, 1);
        }

        if (!PlayerPrefs.HasKey(DataEvents.Data_add_gold_time))
        {
            PlayerPrefs.SetString(DataEvents.Data_add_gold_time, "0");
        }

        if (!PlayerPrefs.HasKey(DataEvents.Data_player_offline_time))
        {
            // Seeds the offline time with the current timestamp from `TimeManger.OnAtGameTime`,
            // which already includes its +300 s offset.
            PlayerPrefs.SetString(DataEvents.Data_player_offline_time, TimeManger.OnAtGameTime().ToString());
        }

        if (!PlayerPrefs.HasKey(DataEvents.Data_audio_state))
        {
            PlayerPrefs.SetInt(DataEvents.Data_audio_state, 1);
        }

        if (!PlayerPrefs.HasKey(DataEvents.Data_vitate_state))
        {
            PlayerPrefs.SetInt(DataEvents.Data_vitate_state, 1);
        }

        if (!PlayerPrefs.HasKey(DataEvents.Data_game_level))
        {
            PlayerPrefs.SetInt(DataEvents.Data_game_level, 1);
        }

        if (!PlayerPrefs.HasKey(DataEvents.Data_player_blood_number))
        {
            PlayerPrefs.SetInt(DataEvents.Data_player_blood_number, 0);
        }

        if (!PlayerPrefs.HasKey(DataEvents.Data_player_attack_number))
        {
            PlayerPrefs.SetInt(DataEvents.Data_player_attack_number, 0);
        }


        if (!PlayerPrefs.HasKey(DataEvents.Data_ads_attack_number))
        {
            PlayerPrefs.SetInt(DataEvents.Data_ads_attack_number, 0);
        }


        if (!PlayerPrefs.HasKey(DataEvents.Data_ads_blood_number))
        {
            PlayerPrefs.SetInt(DataEvents.Data_ads_blood_number, 0);
        }

        if (!PlayerPrefs.HasKey(DataEvents.Data_Ads_attack_up_time))
        {
            PlayerPrefs.SetString(DataEvents.Data_Ads_attack_up_time, "0");
        }

        if (!PlayerPrefs.HasKey(DataEvents.Data_Ads_blood_up_time))
        {
            PlayerPrefs.SetString(DataEvents.Data_Ads_blood_up_time, "0");
        }


    }

    private static void OnJsonInit()
    {
        // Each block loads a `TextAsset`, whose `ToString` returns its text. It then deserializes
        // the text as `DataJsonRoot` and copies the matching array into its dictionary.
        var _gyroBeast = Resources.Load(ResPath.GyroBeastPath).ToString();
        if (_gyroBeast != null)
        {
            GyroBeast[] gyroBeasts = JsonConvert.DeserializeObject<DataJsonRoot>(_gyroBeast).GyroBeast;
            foreach (GyroBeast _gyro in gyroBeasts)
            {
                // `Dictionary.Add` throws on a duplicate `ID` in the JSON.
                Gyroscope_cfg.Add(_gyro.ID, _gyro);
            }
        }

        var _levelBases = Resources.Load(ResPath.LeveLBasePath).ToString();
        if (_levelBases != null)
        {
            LeveLBase[] levelBases = JsonConvert.DeserializeObject<DataJsonRoot>(_levelBases).LeveLBase;     
            foreach (LeveLBase _level in levelBases)
            {
                LeveLBases_cfg.Add(_level.ID, _level);
            }
        }

        var _playerAttactBases = Resources.Load(ResPath.PlayerAttactBasePath).ToString();
        if (_playerAttactBases != null)
        {
            PlayerAttactBase[] playerAttactBases = JsonConvert.DeserializeObject<DataJsonRoot>(_playerAttactBases).PlayerAttactBase;
            foreach (PlayerAttactBase _playerAttactBase in playerAttactBases)
            {
                PlayerAttactBases_cfg.Add(_playerAttactBase.Number, _playerAttactBase);
            }
        }

        var _playerBloodBases = Resources.Load(ResPath.PlayerBloodBasePath).ToString();
        if (_playerBloodBases != null)
        {
            PlayerBloodBase[] playerBloodBases = JsonConvert.DeserializeObject<DataJsonRoot>(_playerBloodBases).PlayerBloodBase;
            foreach (PlayerBloodBase _playerBloodBase in playerBloodBases)
            {
                PlayerBloodBases_cfg.Add(_playerBloodBase.Number, _playerBloodBase);
            }
        }

        var _skinBases = Resources.Load(ResPath.SkinBasePath).ToString();
        if (_skinBases != null)
        {
            SkinBase[] skinBases = JsonConvert.DeserializeObject<DataJsonRoot>(_skinBases).SkinBase;
            foreach (SkinBase _skinBase in skinBases)
            {
                SkinBase_cfg.Add(_skinBase.ID, _skinBase);
                // The per-skin ad counter is seeded from `AdsNumber` only the first time. Later
                // launches keep the decremented value that `ShopPanel` saved.
                if (!PlayerPrefs.HasKey(DataEvents.Data_shop_tuoluo_number_+_skinBase.ID))
                {
                    PlayerPrefs.SetInt(DataEvents.Data_shop_tuoluo_number_ + _skinBase.ID, _skinBase.AdsNumber);
                }              
            }
        }

        var _sceneBases = Resources.Load(ResPath.SceneBasePath).ToString();
        if (_sceneBases != null)
        {
            SceneBase[] sceneBases = JsonConvert.DeserializeObject<DataJsonRoot>(_sceneBases).SceneBase;
            foreach (SceneBase _sceneBase in sceneBases)
            {
                SceneBase_cfg.Add(_sceneBase.ID, _sceneBase);
                if (!PlayerPrefs.HasKey(DataEvents.Data_shop_scene_number_+_sceneBase.ID))
                {
                    // Same seeding as the skins, per scene ID, for the scene ad counter.
                    PlayerPrefs.SetInt(DataEvents.Data_shop_scene_number_ + _sceneBase.ID, _sceneBase.AdsNumber);
                }
            }
        }
    }
}
