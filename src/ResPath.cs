/// <summary>
/// Central list of asset paths. Each path is a Resources-relative folder prefix joined to an asset
/// name, and `Resources.Load` resolves these paths. `Res_Common` is a FairyGUI package URL prefix
/// that `ShopPanel` joins with config names to form item icon URLs. The `Configs` paths are the
/// JSON tables `DataManager.OnJsonInit` reads. Static initializers run in textual order, so each
/// prefix must stay declared above the fields built from it. Otherwise the concatenation would see
/// null and yield only the asset name.
/// </summary>
public class ResPath
{
    public static string Res_Common = "ui://Res_Common/";

    public static readonly string prefabsPath = "Prefabs/";

    public static readonly string audiosPath = "Audios/";
    public static readonly string clip_oh_no = audiosPath + "oh_no";
    public static readonly string clip_tiaotou = audiosPath + "tiaotou";


    public static readonly string effectPath = "Effect/";
    public static readonly string effect_shengli = effectPath + "shengli";
    public static readonly string effect_shengji_li = effectPath + "shengji_li";
    public static readonly string effect_shengji_xue = effectPath + "shengji_xue";

    public static readonly string effect_difang_tuowei = effectPath + "difang_tuowei";
    public static readonly string effect_wofang_tuowei = effectPath + "wofang_tuowei";

    public static readonly string effect_pengzhuang_huohua = effectPath + "pengzhuang_huohua";
    public static readonly string effect_pengzhuang_huohua2 = effectPath + "pengzhuang_huohua2";
    public static readonly string effect_biao = effectPath + "biao";

    public static readonly string effect_wofang_hudun = effectPath + "wofang_hudun";
    public static readonly string effect_wofang_dazhao = effectPath + "wofang_dazhao";
    public static readonly string effect_wofang_pugong = effectPath + "wofang_pugong";
    public static readonly string effect_wofang_dazhaohuoyan = effectPath + "wofang_dazhaohuoyan";

    public static readonly string effect_difang_hudun = effectPath + "difang_hudun";
    public static readonly string effect_difang_dazhao = effectPath + "difang_dazhao";
    public static readonly string effect_difang_pugong = effectPath + "difang_pugong";
    public static readonly string effect_difang_dazhaohuoyan = effectPath + "difang_dazhaohuoyan";

    public static readonly string effect_shanxian = effectPath + "shanxian";
    public static readonly string effect_jineng_dianji = effectPath + "jineng_dianji";

    public static readonly string reward_baoxiang = prefabsPath + "baoxiang/baoxiang";

    public static readonly string effect_jinbi = effectPath + "jinbi";


    public static readonly string configsPath = "Configs/";
    public static readonly string GyroBeastPath = configsPath + "GyroBeast";
    public static readonly string LeveLBasePath = configsPath + "LeveLBase";
    public static readonly string PlayerAttactBasePath = configsPath + "PlayerAttactBase";
    public static readonly string PlayerBloodBasePath = configsPath + "PlayerBloodBase";
    public static readonly string SkinBasePath = configsPath + "SkinBase";

    public static readonly string SceneBasePath = configsPath + "SceneBase";

}
