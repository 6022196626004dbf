/*
 * Spawns the player top and the level's opponent from Resources whenever the active scene changes,
 * except in the scene named "xuantuoluo", and plays skill effects on the player. Update polls the
 * scene name, and a mismatch with GetAtSceneName calls OnCreatePlayer, which destroys the old
 * Player and Boss before spawning new ones. Each skill method creates its effect prefab on first
 * use, reuses it afterwards, sets a public isAction flag and clears it from a DOTween delayed call
 * or tween completion. The level index stored in PlayerPrefs selects the config entry, and every
 * fourth level spawns a treasure chest instead of a boss.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using DG.Tweening;


public class PlayerManager : MonoBehaviour
{
    /// <summary>
    /// Only the first instance to wake is published; later copies leave Instance unchanged.
    /// </summary>
    public static PlayerManager Instance;

    public GameObject Player;
    //当前场景
    public string GetAtSceneName;
    //当前动物
    public GameObject Boss;

    private GameObject effect_Shengji_li;
    private GameObject effect_Shengji_xue;

    public Texture texTure;

    void Awake()
    {
        if (Instance == null)
        {
            Instance = this;

        }
    }

    void Start()
    {
        OnCreatePlayer();
    }

    void Update()
    {
        OnChangeScene();
        // The spin effect is not parented to the player, so it is moved every frame to 0.1 above
        // the player's world position.
        if (effect_xuanzhuan)
        {
            effect_xuanzhuan.transform.localPosition = Player.transform.position + new Vector3(0, 0.1f, 0);
        }
    }

    void OnChangeScene()
    {
        // Because OnCreatePlayer stores the new scene name, this respawns once per scene change
        // rather than every frame.
        if (GetAtSceneName != SceneManager.GetActiveScene().name)
        {
            OnCreatePlayer();
        }
    }

    private GameObject effect_pg, effect_hudun, effect_dazhao, effect_xuanzhuan;
    public bool isActionPuGong;
    public bool isActionHuDun;
    public bool isActionDaZhao;
    public bool isActionXuanZhuan;

    /// <summary>
    /// Index 1 drives the strength effect and index 2 the blood effect; other values do nothing.
    /// The first call activates a hidden effect, and later calls restart its particle system.
    /// Before a spawn, or in the selection scene, the effects are null and nothing happens.
    /// </summary>
    public void OnUpEffect(int index)
    {
        if (index == 1)
        {
            if (effect_Shengji_li)
            {
                if (effect_Shengji_li.activeSelf == false)
                {
                    effect_Shengji_li.SetActive(true);
                }
                else
                {
                    effect_Shengji_li.GetComponent<ParticleSystem>().Play();
                }
            }
        }

        if (index == 2)
        {
            if (effect_Shengji_xue)
            {
                if (effect_Shengji_xue.activeSelf == false)
                {
                    effect_Shengji_xue.SetActive(true);
                }
                else
                {
                    effect_Shengji_xue.GetComponent<ParticleSystem>().Play();
                }
            }
        }

    }

    public string bossName;


    //创建角色
    public void OnCreatePlayer()
    {
        // Effects parented to the old Player are destroyed with it, so the skill methods' null
        // checks recreate them after a respawn.
        if (Player)
        {
            Destroy(Player);
        }

        if (Boss)
        {
            Destroy(Boss);
        }
        GetAtSceneName = SceneManager.GetActiveScene().name;//当前场景名称
        // In the selection scene the old objects are still destroyed but nothing new is spawned.
        if (SceneManager.GetActiveScene().name != "xuantuoluo")
        {
            //创场景对象
            Player = Instantiate(Resources.Load<GameObject>("Prefabs/TuoLuos/" + DataManager.OnGetSkinName(PlayerPrefs.GetInt(DataEvents.Data_player_skin))));
            Player.AddComponent<TuoLuoItem>();
            Player.transform.position -= new Vector3(0, 0, 1f);
            //创我方painting
            GameObject painting = Instantiate(Resources.Load<GameObject>(ResPath.effect_biao));
            painting.transform.SetParent(Player.transform);
            painting.transform.localPosition = Vector3.zero;

            //创建动物
            int _game_level = PlayerPrefs.GetInt(DataEvents.Data_game_level);
            JsonConfigs.LeveLBase level_cfg = DataManager.LeveLBases_cfg[_game_level];
            // The config is indexed directly by the level, e.g. levels 0, 4 and 8 spawn a chest
            // with that level's blood, while level 5 spawns the boss named in its config entry.
            if (_game_level % 4 == 0)
            {
                Debug.Log("打开宝箱关卡");
                Boss = Instantiate(Resources.Load<GameObject>(ResPath.reward_baoxiang));
                Boss.transform.position += new Vector3(0, 2f, 1f);
                Boss.transform.localEulerAngles = new Vector3(0, 90, 0);
                Boss.GetComponent<BaoXiangItem>().blood = level_cfg.Blood;
                bossName = "baoxiang";
            }
            else
            {
                bossName = DataManager.LeveLBases_cfg[_game_level].BossName;
                Boss = Instantiate(Resources.Load<GameObject>("Prefabs/TuoLuos/" + bossName));
                // Bosses receive both attack and blood from the config; the chest only receives
                // blood.
                Boss.AddComponent<TuoLuoBossItem>();
                Boss.GetComponent<TuoLuoBossItem>().attack = level_cfg.Attack;
                Boss.GetComponent<TuoLuoBossItem>().blood = level_cfg.Blood;
                Boss.transform.position += new Vector3(0, 0, 1f);
            }

            //升级风
            effect_Shengji_li = Instantiate(Resources.Load<GameObject>(ResPath.effect_shengji_li));
            effect_Shengji_li.transform.SetParent(Player.transform);
            effect_Shengji_li.transform.localPosition = Vector3.zero + new Vector3(0, 0.1f, 0);
            effect_Shengji_li.SetActive(false);

            //升级血
            effect_Shengji_xue = Instantiate(Resources.Load<GameObject>(ResPath.effect_shengji_xue));
            effect_Shengji_xue.transform.SetParent(Player.transform);
            effect_Shengji_xue.transform.localPosition = Vector3.zero + new Vector3(0, 0.1f, 0);
            effect_Shengji_xue.SetActive(false);
        }
    }

    //普通攻击
    public void OnPuTongAttack()
    {
        Debug.Log("普通攻击");
        // The first attack creates the effect under the player; later attacks reactivate and
        // restart it, and two seconds later the flag is cleared and the effect hidden.
        if (effect_pg == null)
        {
            effect_pg = Instantiate(Resources.Load<GameObject>(ResPath.effect_wofang_pugong));
            effect_pg.transform.SetParent(Player.transform);
            effect_pg.transform.localPosition = Vector3.zero + new Vector3(0, 0.1f, 0);
        }
        else
        {
            effect_pg.SetActive(true);
            effect_pg.GetComponent<ParticleSystem>().Play();
        }
        isActionPuGong = true;
        DOVirtual.DelayedCall(2, () =>
        {
            isActionPuGong = false;
            effect_pg.SetActive(false);
        });

    }
    //护盾
    public void OnHuDun()
    {
        Debug.Log("护盾");
        if (effect_hudun == null)
        {
            effect_hudun = Instantiate(Resources.Load<GameObject>(ResPath.effect_wofang_hudun));
            effect_hudun.transform.SetParent(Player.transform);
            effect_hudun.transform.localPosition = Vector3.zero + new Vector3(0, 0.1f, 0);
        }
        else
        {
            effect_hudun.SetActive(true);
            effect_hudun.GetComponent<ParticleSystem>().Play();
        }
        isActionHuDun = true;
        // The shield flag and effect last three seconds.
        DOVirtual.DelayedCall(3, () =>
        {
            isActionHuDun = false;
            effect_hudun.SetActive(false);
        });
    }
    //闪现
    public void OnDaZhao()
    {
        Debug.Log("闪现");

        if (effect_dazhao == null)
        {
            effect_dazhao = Instantiate(Resources.Load<GameObject>(ResPath.effect_shanxian));
            effect_dazhao.transform.SetParent(Player.transform);
            effect_dazhao.transform.localPosition = Vector3.zero + new Vector3(0, 0.1f, 0);
        }
        effect_dazhao.transform.localEulerAngles = new Vector3(0, 180 + Player.transform.localEulerAngles.y, 0);

        effect_dazhao.SetActive(true);
        effect_dazhao.GetComponent<ParticleSystem>().Play();

        // Applies an impulse of 3 along the player's facing, so the player prefab must carry a
        // Rigidbody.
        Player.GetComponent<Rigidbody>().AddForce(Player.transform.forward.normalized * 3, ForceMode.Impulse);
        effect_dazhao.transform.LookAt(effect_dazhao.transform.position + Player.transform.forward);

        isActionDaZhao = true;
        DOVirtual.DelayedCall(2, () =>
        {
            isActionDaZhao = false;
            effect_dazhao.SetActive(false);
        });

    }
    //大招
    public void OnXuanZhuan()
    {
        Debug.Log("大招");
        if (effect_xuanzhuan == null)
        {
            // Two full turns (720 degrees relative) over 0.7 seconds at a linear ease; the flag is
            // cleared when the tween completes rather than after a fixed delay.
            effect_xuanzhuan = Instantiate(Resources.Load<GameObject>(ResPath.effect_wofang_dazhao));
        }
        else
        {
            effect_xuanzhuan.SetActive(true);
        }

        isActionXuanZhuan = true;
        effect_xuanzhuan.transform.DOLocalRotate(new Vector3(0, 720f, 0), .7f, RotateMode.Fast).SetEase(Ease.Linear).SetRelative().OnComplete(() =>
        {
            isActionXuanZhuan = false;
            effect_xuanzhuan.SetActive(false);

        });
    }






}
