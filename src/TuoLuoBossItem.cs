/*
 * Runs an enemy top that chases the player and fights by collision. Start adds physics, plays the
 * opening animation, then stops the Animator and spins joint1 each frame; Update also steers
 * toward the player and drops the boss when it falls below y = -15. Four skills fire on repeating
 * timers, each setting an isAction flag for a fixed time and showing an effect. OnCollisionEnter
 * reads those flags with PlayerManager's matching flags to choose who loses blood, pushes both
 * bodies apart and refreshes GameFirePanel. A trigger named "gun" deals damage on entry and each
 * second it stays.
 */
using UnityEngine;
using System.Collections;
using Fancy.Mob;
using DG.Tweening;
using System;
using JsonConfigs;

public class TuoLuoBossItem : MonoBehaviour
{
    Animator anim;
    /// <summary>
    /// Length of the Animator's first-layer state at Start; times the opening animation before the
    /// spin begins.
    /// </summary>
    float anim_time;
    /// <summary>
    /// While true, Update spins self_joint1; it stays false while the Animator plays.
    /// </summary>
    bool isRotateSelf;
    public GameObject self_joint1;
    /// <summary>
    /// Degrees per second around joint1's local Y axis.
    /// </summary>
    float SpeedRotate;

    /// <summary>
    /// Scales the damage this boss deals in OnCollisionEnter; TuoLuoItem also reads it for trigger
    /// damage.
    /// </summary>
    public float attack;

    /// <summary>
    /// Lowered by hits in this class and set to 0 on a fall; nothing here clamps it at zero.
    /// </summary>
    public float blood;

    /// <summary>
    /// Level row chosen in Start; each skill method reads its distance range and percent chance
    /// from it.
    /// </summary>
    LeveLBase _leveLBase;

    // 是否属于普攻行为
    public bool isActionPuGong = false;

    // 是否属于护盾行为
    public bool isActionHuDun = false;

    // 是否属于大招行为
    public bool isActionDaZhao = false;

    // 是否属于旋转行为
    public bool isActionXuanZhuan = false;


    /// <summary>
    /// 普攻特效
    /// </summary>
    GameObject effect_pg;

    /// <summary>
    /// 护盾特效
    /// </summary>
    GameObject effect_hudun;

    /// <summary>
    /// 大招特效 
    /// </summary>
    GameObject effect_dazhao;

    /// <summary>
    /// 旋转特效
    /// </summary>
    GameObject effect_xuanzhuan;

    /// <summary>
    /// Seconds spent inside a "gun" trigger; reset on entry and after each hit.
    /// </summary>
    float dazhao_value;

    void Start()
    {

        SpeedRotate = 1500f;

        anim = GetComponent<Animator>();
        anim.enabled = true;

        // Read right after enabling; Start waits 1.1 times this, e.g. a 2 s clip waits 2.2 s
        // before spinning.
        anim_time = anim.GetCurrentAnimatorStateInfo(0).length;

        isRotateSelf = false;
        self_joint1 = transform.Find("joint1").gameObject;

        gameObject.AddComponent<Rigidbody>();

        // Freezing X and Z rotation keeps the body upright, so physics can only turn it around Y.
        gameObject.GetComponent<Rigidbody>().constraints = RigidbodyConstraints.FreezeRotationX | RigidbodyConstraints.FreezeRotationZ;

        gameObject.AddComponent<SphereCollider>();

        gameObject.GetComponent<SphereCollider>().radius = 0.1f;

        gameObject.GetComponent<SphereCollider>().center = new Vector3(0, 0.1f, 0);

        // Bounciness 0.9 from the helper below.
        gameObject.GetComponent<SphereCollider>().material = SetPhysicMaterial(0.9f);

        // 暂定圆玲的区域
        GameObject area_Effect = Instantiate(Resources.Load<GameObject>(ResPath.effect_difang_tuowei));
        area_Effect.transform.SetParent(transform);

        // 设置坐标位置
        area_Effect.transform.localPosition = Vector3.zero + new Vector3(0, 0.02f, 0);

        // 获取当前的关卡等级
        _leveLBase = DataManager.LeveLBases_cfg[PlayerPrefs.GetInt(DataEvents.Data_game_level)];

        // 进行技术施放
        OnSkillAuto();

        StartCoroutine(OnWaitTime(anim_time * 1.1f));
    }

    /// <summary>
    /// 进入行走状态
    /// </summary>
    /// <returns></returns>
    IEnumerator OnWaitTime(float _time)
    {
        yield return new WaitForSeconds(_time);

        isRotateSelf = true;

        // Stops the Animator so it no longer writes transforms while Update spins the joint.
        anim.enabled = false;
    }

    /// <summary>
    /// 设置第一个物体的摩擦系数
    /// </summary>
    /// <returns></returns>
    PhysicMaterial SetPhysicMaterial(float _bounciness)
    {
        // Minimum friction combine takes the lower friction of the two colliders; Multiply bounce
        // gives 0.9 times the partner's bounciness, e.g. 0.9 x 0.5 = 0.45.
        return new PhysicMaterial
        {
            dynamicFriction = 0.4f,
            staticFriction = 0,
            bounciness = _bounciness,
            frictionCombine = PhysicMaterialCombine.Minimum,
            bounceCombine = PhysicMaterialCombine.Multiply
        };
    }

    void Update()
    {


        if (isRotateSelf)
        {
            // 1500 degrees per second scaled by frame time, about 25 degrees per frame at 60 fps.
            self_joint1.transform.localEulerAngles += new Vector3(0, Time.deltaTime * SpeedRotate, 0);
        }

        // 将boss 永远追随在玩家的位置
        OnAttactPlayer();


        // 小于-15 为掉落
        if (transform.position.y < -15)
        {

            Debug.Log("<color=red>------------------撞飞-----------------------------------</color>");

            // Setting blood to 0 before refreshing the panel lets it show the boss as dead;
            // deactivating stops Update, so this block runs once.
            blood = 0;

            if (GameFirePanel.Instace != null)
                GameFirePanel.Instace.OnChangeBlood();

            gameObject.SetActive(false);
        }

        if (effect_xuanzhuan)
        {
            // effect_xuanzhuan has no parent, so its local position is a world position; this
            // keeps it 0.1 above the boss.
            effect_xuanzhuan.transform.localPosition = transform.position + new Vector3(0, 0.1f, 0);
        }
    }

    /// <summary>
    /// Replays the animation for anim_time with the spin paused, then restores the spin through a
    /// DOTween delay instead of a coroutine.
    /// </summary>
    void OnPlayerAnim()
    {
        anim.enabled = true;

        isRotateSelf = false;

        DOVirtual.DelayedCall(anim_time, () =>
        {
            isRotateSelf = true;
            anim.enabled = false;
        });
    }

    /// <summary>
    /// 与boss之间碰撞伤害
    /// </summary>
    /// <param name="other"></param>
    void OnCollisionEnter(Collision other)
    {
        // The other object is read as TuoLuoItem below, so any Rigidbody that hits the boss in
        // game must carry one.
        if (other.gameObject.GetComponent<Rigidbody>() && GameManager.Instance.currentUiManager.IsGameUIManager)
        {
            // Distance of the velocity from zero is the speed, e.g. velocity (3, 0, 4) gives 5.
            float playerSpeed = Vector3.Distance(other.gameObject.GetComponent<Rigidbody>().velocity, Vector3.zero);

            float bossSpeed = Vector3.Distance(gameObject.GetComponent<Rigidbody>().velocity, Vector3.zero);

            Debug.Log(" playerSpeed== " + playerSpeed + "       bossSpeed= " + bossSpeed);

            // 当boss的是普攻、护盾、大招、旋转行为时，不扣自己的血量

            if (!isActionHuDun && !isActionDaZhao && !isActionXuanZhuan && !isActionPuGong
                && !PlayerManager.Instance.isActionDaZhao && !PlayerManager.Instance.isActionHuDun
                && !PlayerManager.Instance.isActionPuGong && !PlayerManager.Instance.isActionXuanZhuan)
            {
                // The faster body deals 20% of its attack, truncated to int, e.g. attack 12 gives
                // (int)2.4 = 2; equal speeds hurt both sides. Any active skill flag on either side
                // skips this whole block.
                if (playerSpeed > bossSpeed)
                {
                    Debug.Log("  <color=green>   玩家打 boss </color>");
                    blood -= (int)(other.gameObject.GetComponent<TuoLuoItem>().attack * 0.2f);
                    GameFirePanel.Instace.UptateSetXY(transform, (int)(other.gameObject.GetComponent<TuoLuoItem>().attack * 0.2f));
                }
                else if (playerSpeed < bossSpeed)
                {
                    Debug.Log("  <color=green>  boss 打 玩家  </color>");
                    other.gameObject.GetComponent<TuoLuoItem>().blood -= (int)(attack* 0.2f);
                    GameFirePanel.Instace.UptateSetXY(PlayerManager.Instance.Player.transform, (int)(attack * 0.2f));
                }
                else
                {
                    Debug.Log("  <color=green>  互相伤害  </color>");
                    blood -= (int)(other.gameObject.GetComponent<TuoLuoItem>().attack * 0.2f);
                    GameFirePanel.Instace.UptateSetXY(transform, (int)(other.gameObject.GetComponent<TuoLuoItem>().attack * 0.2f));

                    other.gameObject.GetComponent<TuoLuoItem>().blood -= (int)(attack * 0.2f);
                    GameFirePanel.Instace.UptateSetXY(PlayerManager.Instance.Player.transform, (int)(attack * 0.2f));
                }
            }


            // Direction from the contact point to the boss centre, flattened to horizontal; the
            // boss gets an impulse of 5 along it and the other body 2 the opposite way, so they
            // fly apart.
            Vector3 velFix = transform.position - other.contacts[0].point;
            velFix.y = 0f;

            Debug.Log("velocity==== " + velFix);

            GetComponent<Rigidbody>().AddForce(velFix.normalized * 5, ForceMode.Impulse);
            other.gameObject.GetComponent<Rigidbody>().AddForce(-velFix.normalized * 2, ForceMode.Impulse);

            // 伤害计算
            if (PlayerManager.Instance.isActionPuGong && !isActionHuDun)
            {
                Debug.Log("<color=red>玩家打上boss  普攻 </color>");
                int pugong = (int)(other.gameObject.GetComponent<TuoLuoItem>().attack * DataManager.Gyroscope_cfg[1].Attack1);
                blood -= pugong;
            
                GameFirePanel.Instace.UptateSetXY(transform, pugong);
            }

            if (isActionPuGong && !PlayerManager.Instance.isActionHuDun)
            {
                Debug.Log("<color=red>boss打伤玩家  普攻</color>");
                int pugong = (int)(attack * DataManager.Gyroscope_cfg[1].Attack1);
                other.gameObject.GetComponent<TuoLuoItem>().blood -= pugong;
                GameFirePanel.Instace.UptateSetXY(PlayerManager.Instance.Player.transform, pugong);
            }

            // Same rule for the big skill, using the Attack4 factor.
            if (PlayerManager.Instance.isActionDaZhao && !isActionHuDun)
            {
                Debug.Log("<color=red>玩家打上boss  大招 </color>");
                int atk = (int)(other.gameObject.GetComponent<TuoLuoItem>().attack * DataManager.Gyroscope_cfg[1].Attack4);
                blood -= atk;
                GameFirePanel.Instace.UptateSetXY(transform, atk);
            }

            if (isActionDaZhao && !PlayerManager.Instance.isActionHuDun)
            {
                Debug.Log("<color=red>boss打伤玩家  大招  </color>");
                int atk = (int)(attack * DataManager.Gyroscope_cfg[1].Attack4);
                other.gameObject.GetComponent<TuoLuoItem>().blood -= atk;
                GameFirePanel.Instace.UptateSetXY(PlayerManager.Instance.Player.transform, atk);
            }

            // The spark effect depends on the player's normal-attack flag; either one is removed
            // after 2 s.
            if (PlayerManager.Instance.isActionPuGong)
            {
                GameObject effect_pz = Instantiate(Resources.Load<GameObject>(ResPath.effect_pengzhuang_huohua2));
                effect_pz.transform.position = other.contacts[0].point;
                Destroy(effect_pz, 2f);
            }
            else
            {
                GameObject effect_pz = Instantiate(Resources.Load<GameObject>(ResPath.effect_pengzhuang_huohua));
                effect_pz.transform.position = other.contacts[0].point;
                Destroy(effect_pz, 2f);
            }



            GameFirePanel.Instace.OnChangeBlood();


            CameraMove.Instance.OnShakeCamera();

            // Clears any X or Z tilt the collision left, keeping only the heading.
            transform.localEulerAngles = new Vector3(0, transform.localEulerAngles.y, 0);


        }
    }

    /// <summary>
    /// Entry resets the timer and hits at once; OnTriggerStay adds one hit per full second, so
    /// staying 2.5 s gives hits at 0, about 1 and about 2 s.
    /// </summary>
    void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.name == "gun")
        {
            Debug.Log("<color=red> player 开始大招伤害</color>");
            dazhao_value = 0;
            DaZhao();
        }

    }

    // 当持续进入时执行效果
    void OnTriggerStay(Collider other)
    {
        if (other.gameObject.name == "gun")
        {
            dazhao_value += Time.deltaTime;
            // Resetting to 0 rather than subtracting 1 drops the fraction of a second past the
            // threshold.
            if (dazhao_value >= 1f)
            {
                Debug.Log("<color=red> 大招好可怕===</color>" + Time.time);
                dazhao_value = 0;
                DaZhao();

            }
        }
    }

    void DaZhao()
    {

        // The shield blocks both the effect and the damage.
        if (!isActionHuDun)
        {
            GameObject particlegunhuoyan = Instantiate(Resources.Load<GameObject>(ResPath.effect_difang_dazhaohuoyan));
            particlegunhuoyan.transform.SetParent(transform);
            particlegunhuoyan.transform.localPosition = Vector3.zero + new Vector3(0, 0.1f, 0);
            Destroy(particlegunhuoyan, 1.5f);

            // Damage is the player's attack times the Attack2 factor, truncated to int.
            int atk = (int)(PlayerManager.Instance.Player.GetComponent<TuoLuoItem>().attack * DataManager.Gyroscope_cfg[1].Attack2);
            blood -= atk;
            GameFirePanel.Instace.UptateSetXY(transform, atk);

            GameFirePanel.Instace.OnChangeBlood();
        }
    }


    /// <summary>
    /// boss 永远追随在玩家的位置
    /// </summary>
    void OnAttactPlayer()
    {
        // 当玩家不死亡时boss永远追随玩家
        if (PlayerManager.Instance.Player && (PlayerManager.Instance.Player.GetComponent<TuoLuoItem>().blood > 0) && GameManager.Instance.currentUiManager.IsGameUIManager)
        {
            // Slerp with t = 2 x deltaTime closes a share of the remaining turn each frame, about
            // 3.3% at 60 fps; the boss then moves forward 2 units per second by transform, not by
            // force.
            transform.rotation = Quaternion.Slerp(transform.rotation, Quaternion.LookRotation(PlayerManager.Instance.Player.transform.position - transform.position), 2f * Time.deltaTime);
            transform.position += transform.forward.normalized * Time.deltaTime * 2;

            // LookRotation tilts when heights differ, so only yaw is kept.
            transform.localEulerAngles = new Vector3(0, transform.localEulerAngles.y, 0);
        }
    }

    /// <summary>
    /// 根据时间自动去触发普攻技能
    /// </summary>
    void autoOpenPuGong()
    {
        // A random value between the level's start and end, divided by 200, is the reach, e.g. 400
        // gives 2 units; the player must be that close or closer.
        if (UnityEngine.Random.Range(_leveLBase.PG_Dis_Start, _leveLBase.PG_Dis_End) / 200f >= Vector3.Distance(transform.position, PlayerManager.Instance.Player.transform.position))
        {
            // Random.Range(1, 101) on ints yields 1 to 100, so PG_GL acts as a percent chance,
            // e.g. 30 fires 30% of checks.
            if (UnityEngine.Random.Range(1, 101) <= _leveLBase.PG_GL && GameManager.Instance.currentUiManager.IsGameUIManager)
            {

                // The effect is created once and reused on later triggers.
                if (effect_pg == null)
                {
                    effect_pg = Instantiate(Resources.Load<GameObject>(ResPath.effect_difang_pugong));

                    effect_pg.transform.SetParent(transform);


                    effect_pg.transform.localPosition = Vector3.zero + new Vector3(0, 0.1f, 0);
                }
                else
                {

                    effect_pg.SetActive(true);

                    effect_pg.GetComponent<ParticleSystem>().Play();
                }

                isActionPuGong = true;

                // The normal-attack flag lasts 2 s.
                DOVirtual.DelayedCall(2, () =>
                {
                    effect_pg.SetActive(false);
                    isActionPuGong = false;
                });


            }
        }

    }

    /// <summary>
    /// 自动触发护盾技能
    /// </summary>

    public void autoOpenHuDun()
    {
        // The shield is tried only while the player spins, with no distance check.
        if (PlayerManager.Instance.isActionXuanZhuan && UnityEngine.Random.Range(1, 101) <= _leveLBase.HD_GL && GameManager.Instance.currentUiManager.IsGameUIManager)
        {
            Debug.Log("护盾");

            if (effect_hudun == null)
            {
                effect_hudun = Instantiate(Resources.Load<GameObject>(ResPath.effect_difang_hudun));

                effect_hudun.transform.SetParent(transform);

                effect_hudun.transform.localPosition = Vector3.zero + new Vector3(0, 0.1f, 0);
            }
            else
            {

                effect_hudun.SetActive(true);

                effect_hudun.GetComponent<ParticleSystem>().Play();
            }

            isActionHuDun = true;

            // Shield and its flag last 3 s.
            DOVirtual.DelayedCall(3, () =>
            {
                effect_hudun.SetActive(false);
                isActionHuDun = false;
            });
        }
    }

    /// <summary>
    /// 自动触发大招技能
    /// </summary>
    public void autoOpenDaZhao()
    {
        if (UnityEngine.Random.Range(_leveLBase.SX_Dis_Start, _leveLBase.SX_Dis_End) / 200f >= Vector3.Distance(transform.position, PlayerManager.Instance.Player.transform.position))
        {
            if (UnityEngine.Random.Range(1, 101) <= _leveLBase.SX_GL && GameManager.Instance.currentUiManager.IsGameUIManager)
            {
                Debug.Log("大招 ");

                if (effect_dazhao == null)
                {
                    effect_dazhao = Instantiate(Resources.Load<GameObject>(ResPath.effect_shanxian));

                    effect_dazhao.transform.SetParent(transform);

                    effect_dazhao.transform.localPosition = Vector3.zero + new Vector3(0, 0.1f, 0);
                }

                effect_dazhao.transform.localEulerAngles = new Vector3(0, 180 + transform.localEulerAngles.y, 0);

                effect_dazhao.SetActive(true);

                effect_dazhao.GetComponent<ParticleSystem>().Play();


                Vector3 toPlayer = PlayerManager.Instance.Player.transform.position - transform.position;
                // Impulse of 3 toward the player makes the dash.
                GetComponent<Rigidbody>().AddForce(toPlayer.normalized * 3, ForceMode.Impulse);


                // Aims the effect along the boss's forward direction.
                effect_dazhao.transform.LookAt(effect_dazhao.transform.position + transform.forward);

                isActionDaZhao = true;

                // The big-skill flag lasts 2 s.
                DOVirtual.DelayedCall(2, () =>
                {
                    isActionDaZhao = false;
                    effect_dazhao.SetActive(false);
                });
            }
        }
    }

    /// <summary>
    /// 自动触发旋转技能
    /// </summary>
    public void autoOpenXuanZhuan()
    {
        if (UnityEngine.Random.Range(_leveLBase.DZ_Dis_Start, _leveLBase.DZ_Dis_End) / 200f >= Vector3.Distance(transform.position, PlayerManager.Instance.Player.transform.position))
        {
            if (UnityEngine.Random.Range(1, 101) <= _leveLBase.DZ_GL && GameManager.Instance.currentUiManager.IsGameUIManager)
            {
                Debug.Log("旋转 ");

                if (effect_xuanzhuan == null)
                {
                    // Created without a parent; Update moves it to the boss each frame.
                    effect_xuanzhuan = Instantiate(Resources.Load<GameObject>(ResPath.effect_difang_dazhao));
                }
                else
                {
                    effect_xuanzhuan.SetActive(true);
                }

                

                isActionXuanZhuan = true;

                // A relative 720-degree turn over 0.7 s at constant speed, i.e. two full turns;
                // the flag clears only when the tween completes.
                effect_xuanzhuan.transform.DOLocalRotate(new Vector3(0, 720, 0), 0.7f
                    ).SetEase(Ease.Linear).SetRelative(true).OnComplete(() =>
                {
                    isActionXuanZhuan = false;
                    effect_xuanzhuan.SetActive(false);
                });
            }
        }
    }

    void OnSkillAuto()
    {
        // InvokeRepeating finds methods by name, so renaming a skill method silently stops its
        // timer; each first call waits one full interval.
        InvokeRepeating("autoOpenXuanZhuan", DataEvents.Count_xuanzhuan_time, DataEvents.Count_xuanzhuan_time);
        InvokeRepeating("autoOpenHuDun", DataEvents.Count_hudun_time, DataEvents.Count_hudun_time);
        InvokeRepeating("autoOpenPuGong", DataEvents.Count_pugong_time, DataEvents.Count_pugong_time);
        InvokeRepeating("autoOpenDaZhao", DataEvents.Count_dazhao_time, DataEvents.Count_dazhao_time);
    }
}
