/// <summary>
/// Event-name strings for rewarded ads, used both as `AdsManager.GameShowReward` arguments and as
/// `Messenger` keys. `Ads_gameover_get_reward` holds the value `"Ads_double_get_reward"`, not its
/// own name.
/// </summary>
public class AdsEvents
{
    public static string Ads_game_fuhuo = "Ads_game_fuhuo";
    public static string Ads_gameover_get_reward = "Ads_double_get_reward";

    public static string Ads_addgold_reward = "Ads_addgold_reward";

    public static string Ads_offline_reward = "Ads_offline_reward";

    public static string Ads_shop_tuoluo = "Ads_shop_tuoluo";

    public static string Ads_shop_scene = "Ads_shop_scene";

    public static string Ads_attack = "Ads_attack";
    public static string Ads_blood = "Ads_blood";
}
