/// <summary>
/// Holds shared game tuning values and the `PlayerPrefs` key strings used across the game. The
/// floats are static and not readonly, so any code can change them at runtime.
/// `Data_shop_tuoluo_number_` and `Data_shop_scene_number_` are prefixes: an ID is appended to
/// them, giving keys such as `"Data_shop_tuoluo_number_3"`. `DataManager.CountBaseData` seeds most
/// keys. `Data_Total_Gold`, the offline time and the ad-up times are stored as strings, and the
/// rest are stored as ints.
/// </summary>
public class DataEvents
{
    public static float Count_dazhao_attack_beisu = 2;
    public static float Count_xuanzhuan_time = 6f;
    public static float Count_dazhao_time = 12f;
    public static float Count_hudun_time = 12f;
    public static float Count_pugong_time = 2f;

    public static float XuanZhuan_ShangHai = 1.5f;
    public static float dazhao_ShangHai = 2f;
    
    public static float Count_auto_speed = 2f;

    public static string Data_Total_Gold = "Data_Total_Gold";
    public static string Data_player_offline_time = "Data_player_offline_time";
    public static string Data_shouyi_money = "Data_shouyi_money";

    public static string Data_audio_state = "Data_audio_state";
    public static string Data_vitate_state = "Data_vitate_state";

    public static string Data_player_skin = "Data_player_skin";
    public static string Data_player_blood_number = "Data_player_blood_number";
    public static string Data_player_attack_number = "Data_player_attack_number";
    public static string Data_game_level = "Data_game_level";

    public static string Data_Select_Scene_id = "Data_Select_Scene_id";

    public static string Data_add_gold_time = "Data_add_gold_time";
    public static string Data_shop_tuoluo_number_ = "Data_shop_tuoluo_number_";
    public static string Data_shop_scene_number_ = "Data_shop_scene_number_";



    public static string Data_ads_attack_number = "Data_ads_attack_number";
    public static string Data_ads_blood_number = "Data_ads_blood_number";

    public static string Data_Ads_attack_up_time = "Data_Ads_attack_up_time";
    public static string Data_Ads_blood_up_time = "Data_Ads_blood_up_time";
}
