/*
 * Runs the player's top: Start adds a Rigidbody and sphere collider, plays the opening animation,
 * then after 1.1 times its length stops the Animator and Update spins joint1. Its attack and blood
 * are read and lowered by TuoLuoBossItem during collisions. Entering a trigger named "bossgun"
 * costs blood unless PlayerManager reports an active shield, and the hit is shown through
 * GameFirePanel.
 */
using UnityEngine;
using System.Collections;
using Fancy.Mob;
using DG.Tweening;

public class TuoLuoItem : MonoBehaviour
{
    Animator anim;
    float anim_time;
    bool isRotateSelf;
    public GameObject self_joint1;
    float SpeedRotate;

    /// <summary>
    /// Read by the boss to scale the damage the player deals.
    /// </summary>
    public float attack;

    /// <summary>
    /// Lowered by boss collisions and by the trigger below; nothing here clamps it at zero.
    /// </summary>
    public float blood;

    void Start()
    {

        SpeedRotate = 1500f;

        anim = GetComponent<Animator>();
        anim.enabled = true;

        // Read right after enabling; the wait in Start is 1.1 times this.
        anim_time = anim.GetCurrentAnimatorStateInfo(0).length;

        isRotateSelf = false;

        Debug.Log("<color=red>anim_time=" + anim_time + "</color>");

        self_joint1 = transform.Find("joint1").gameObject;

        gameObject.AddComponent<Rigidbody>();

        // Freezing X and Z rotation keeps the top upright.
        gameObject.GetComponent<Rigidbody>().constraints = RigidbodyConstraints.FreezeRotationX | RigidbodyConstraints.FreezeRotationZ;

        gameObject.AddComponent<SphereCollider>();

        gameObject.GetComponent<SphereCollider>().radius = 0.1f;

        gameObject.GetComponent<SphereCollider>().center = new Vector3(0, 0.1f, 0);

        gameObject.GetComponent<SphereCollider>().material = SetPhysicMaterial(0.9f);

        // 暂定圆玲的区域
        GameObject area_Effect = Instantiate(Resources.Load<GameObject>(ResPath.effect_wofang_tuowei));
        area_Effect.transform.SetParent(transform);



        // 设置坐标位置
        area_Effect.transform.localPosition = Vector3.zero  ;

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
        // Minimum friction combine takes the lower friction; Multiply bounce scales 0.9 by the
        // partner's bounciness.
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
            // 1500 degrees per second scaled by frame time.
            self_joint1.transform.localEulerAngles += new Vector3(0, Time.deltaTime * SpeedRotate, 0);
        }
    }


    /// <summary>
    /// Replays the animation with the spin paused, then restores the spin after anim_time.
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


    void OnTriggerEnter(Collider other)
    {
        // Handled only on entry, so one hit per contact; the boss side also repeats hits while
        // inside.
        if (other.gameObject.name == "bossgun")
        {
            Debug.Log("<color=red> boss 开始大招伤害</color>");

            // 当玩家护盾状态下不进行扣血
            if (!PlayerManager.Instance.isActionHuDun)
            {
                GameObject particlegunhuoyan = Instantiate(Resources.Load<GameObject>(ResPath.effect_wofang_dazhaohuoyan));
                particlegunhuoyan.transform.SetParent(transform);
                particlegunhuoyan.transform.localPosition = Vector3.zero + new Vector3(0, 0.1f, 0);
                Destroy(particlegunhuoyan, 1.5f);

                // Damage is the boss's attack times the Attack2 factor, truncated to int;
                // PlayerManager.Instance.Boss must carry TuoLuoBossItem.
                int atk = (int)(PlayerManager.Instance.Boss.GetComponent<TuoLuoBossItem>().attack * DataManager.Gyroscope_cfg[1].Attack2);
                blood -= atk;

                GameFirePanel.Instace.UptateSetXY(transform, atk);

                GameFirePanel.Instace.OnChangeBlood();
            }
        }

    }
}
