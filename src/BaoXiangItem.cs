/*
 * Acts as a destructible chest that loses blood when bodies collide with it or when an object
 * named "gun" enters its trigger, with damage scaled by the player's current action flags and by
 * multipliers in entry 1 of DataManager.Gyroscope_cfg. The first collision pins it in place by
 * freezing Y and turning off gravity, and records the position it later tweens back to after each
 * shake. Every hit updates floating damage text and the chest blood display in GameFirePanel, then
 * OnCheckDead decides whether the chest has died. Damage is only applied while the current UI
 * manager's IsGameUIManager flag is true, and death clears that flag.
 */
using DG.Tweening;
using UnityEngine;

public class BaoXiangItem : MonoBehaviour
{
    public float blood;
    private GameObject obj_effect_jinbi;
    public Vector3 pos;
    bool istrigger;

    // Start is called before the first frame update
    void Start()
    {
        // The coin effect is created once, parented a little above the chest and kept hidden until
        // death.
        obj_effect_jinbi = Instantiate(Resources.Load<GameObject>(ResPath.effect_jinbi));
        obj_effect_jinbi.transform.SetParent(this.transform);
        obj_effect_jinbi.transform.localPosition = Vector3.zero + new Vector3(0, 0.10f, 0);
        obj_effect_jinbi.SetActive(false);
        istrigger = false;
    }

    protected void OnCollisionEnter(Collision other)
    {
        // The first contact of any kind locks the chest's height and stores its settled position
        // as the return point for the shake tween.
        if (istrigger == false)
        {
            istrigger = true;
            GetComponent<Rigidbody>().constraints = RigidbodyConstraints.FreezePositionY;
            GetComponent<Rigidbody>().useGravity = false;
            pos = transform.position;
        }
        if (other.gameObject.GetComponent<Rigidbody>() && GameManager.Instance.currentUiManager.IsGameUIManager == true)
        {
            #region 玩家受到到怪物攻击
            int atk = 0;
            // With no action flag set the hit does 20% of the attacker's attack, truncated by the
            // int cast: attack 47 gives 9.4, so 9 damage.
            if (PlayerManager.Instance.isActionDaZhao == false && PlayerManager.Instance.isActionHuDun == false && PlayerManager.Instance.isActionPuGong == false && PlayerManager.Instance.isActionXuanZhuan == false)

            {

                atk = (int)(other.gameObject.GetComponent<TuoLuoItem>().attack * 0.2f);
                blood -= atk;
                // 显示飘字
                GameFirePanel.Instace.UptateSetXY(transform, atk);
                GameFirePanel.Instace.OnChangeBaoXiangBlood();
            }


            //辅助技能
            if (PlayerManager.Instance.isActionPuGong == true)
            {
                atk = (int)(other.gameObject.GetComponent<TuoLuoItem>().attack * DataManager.Gyroscope_cfg[1].Attack1);
                blood -= atk;
                // 显示飘字
                GameFirePanel.Instace.UptateSetXY(transform, atk);
                GameFirePanel.Instace.OnChangeBaoXiangBlood();
            }

            //释放大招
            if (PlayerManager.Instance.isActionDaZhao == true)
            {
                atk = (int)(other.gameObject.GetComponent<TuoLuoItem>().attack * DataManager.Gyroscope_cfg[1].Attack4);
                blood -= atk;
                // 显示飘字
                GameFirePanel.Instace.UptateSetXY(transform, atk);
                GameFirePanel.Instace.OnChangeBaoXiangBlood();
            }


            #region  给对面增加受伤力度
            // The vector from contact point to chest is flattened to the ground plane and negated,
            // so the other body is pushed horizontally away from the chest with an impulse of 5.
            Vector3 direction = transform.position - other.contacts[0].point;
            direction.y = 0;
            other.gameObject.GetComponent<Rigidbody>().AddForce(-direction.normalized * 5, ForceMode.Impulse);
            #endregion
            #region === 火花四射
            GameObject hit_effect = Instantiate(Resources.Load<GameObject>(ResPath.effect_pengzhuang_huohua));
            hit_effect.transform.position = other.contacts[0].point;
            Destroy(hit_effect, 2f);


            #endregion
            // Shakes for 0.8 s, then tweens back to the recorded position and a fixed (0, -90, 0)
            // rotation over 0.2 s so repeated hits do not let it drift.
            transform.DOShakeRotation(0.8f, new Vector3(10, 10, 10), 10, 90, true).OnComplete(delegate ()
            {
                transform.DOLocalMove(pos, 0.2f);
                transform.DOLocalRotate(new Vector3(0, -90, 0), 0.2f);
            });
            Debug.Log("  宝箱受到攻击了   ");
            //血量为0
            OnCheckDead();
            #endregion

        }
    }
    void OnTriggerEnter(Collider other)
    {
        // Like contact hits, spin hits count only while the game UI flag is set.
        if (other.gameObject.name == "gun" && GameManager.Instance.currentUiManager.IsGameUIManager == true)
        {
            Debug.Log("<color=red> player 开始旋转伤害</color>");
            // Unlike contact hits, spin damage uses the player's own attack times Attack2, not the
            // entering object's attack.
            int atk = (int)(PlayerManager.Instance.Player.GetComponent<TuoLuoItem>().attack * DataManager.Gyroscope_cfg[1].Attack2);
            blood -= atk;
            // 显示飘字
            GameFirePanel.Instace.UptateSetXY(transform, atk);
            GameFirePanel.Instace.OnChangeBaoXiangBlood();
            //血量为0
            OnCheckDead();
        }
    }

    /// <summary>
    /// At 0 blood the chest dies: blood is clamped so the shown value never goes negative, the
    /// game stops, and the coins appear 1.5 s later, once the Animator has been enabled.
    /// </summary>
    void OnCheckDead()
    {
        if (blood <= 0)
        {
            blood = 0;
            // Clearing this flag makes both the collision and the trigger handler ignore further
            // hits, so death is handled only once.
            GameManager.Instance.currentUiManager.IsGameUIManager = false;
            GetComponent<Animator>().enabled = true;
            DOVirtual.DelayedCall(1.5f, delegate ()
            {
                Debug.Log("  宝箱被打死了   " + Time.time);
                obj_effect_jinbi.SetActive(true);
                obj_effect_jinbi.GetComponent<ParticleSystem>().Play();
            });
        }
    }

    // Update is called once per frame
    void Update()
    {
        if (Input.GetKeyDown(KeyCode.D))
        {
            // Pressing D plays a test shake without touching blood.
            transform.DOShakeRotation(1f, new Vector3(5, 5, 5), 10, 90, true);
        }
    }
}
