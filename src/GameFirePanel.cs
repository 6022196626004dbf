/*
 * Runs the battle HUD for one match. It turns joystick input into rotation and force on the
 * player's rigidbody, and it holds four skill buttons behind tweened cooldowns. It also redraws
 * the health bars for the player and for the opponent, which is either a boss or a chest.
 * OnChangeBlood and OnChangeBaoXiangBlood read health from PlayerManager, set _gameOverState and
 * hand off to the revive panel or, after a camera sequence or a delay, to the results panel. The
 * static Instace lets those panels read the outcome and refresh the bars.
 */
using DG.Tweening;
using FairyGUI;
using UnityEngine;

public class GameFirePanel : BasePanel
{
    /// <summary>
    /// Set in the constructor so the revive and results panels can reach the live instance; the
    /// last panel constructed is the one kept.
    /// </summary>
    public static GameFirePanel Instace;
    private JoystickModule _joystick;
    private GTextField _text;
    public GameObject player;
    private bool ismove;//是否移动了
    private float degree;//摇杆角度值
    /// <summary>
    /// Revives left this match. OnShown sets it to 1, and each loss with a revive left spends one
    /// instead of ending the match.
    /// </summary>
    public int fuhuo_number;
    /// <summary>
    /// Outcome read by GameOverPanel. OnShown resets it to FAILED, so a match counts as a loss
    /// unless a health check records a win.
    /// </summary>
    public GameOverState _gameOverState = GameOverState.FAILED;
    GButton btn_skill_pugong;
    GButton btn_skill_hudun;
    GButton btn_skill_zhuanlun;
    GButton btn_skill_dazhao;
    /// <summary>
    /// True after the stick is released; OnUpdate then keeps pushing the player forward at the base
    /// speed.
    /// </summary>
    bool isTouchEnd = false;

    /// <summary>
    /// Full-health values captured in OnShown; the bars show current health as a percentage of
    /// these.
    /// </summary>
    float player_blood_total;
    float boss_blood_total;
    /// <summary>
    /// Ready flags for the four skills. A click acts only when its flag is true and then clears it;
    /// the matching isClick method's cooldown tween sets it back.
    /// </summary>
    private bool ispugong;
    private bool ishudun;
    private bool isxuanzhuan;
    private bool isdazhao;
    int game_level;
    int skin_id;

    /// <summary>
    /// Guards OnMoveCamera so the ending sequence starts at most once per showing; OnShown clears
    /// it.
    /// </summary>
    bool isOpenOverUI;
    public GameFirePanel(string packageName, UIPanelType uiPanelType, UIManager uiManager) : base(packageName, uiPanelType, uiManager)
    {
        Instace = this;
    }

    protected override void OnInitPannel()
    {
        // These two buttons jump straight to the revive or results panel without going through the
        // health checks.
        contentPane.GetChild("btn_failed").onClick.Add(() =>
        {
            GameToOtherPanel(UIPanelType.GameFuHuoPanel);
        });
        contentPane.GetChild("btn_sucess").onClick.Add(() =>
        {
            GameToOtherPanel(UIPanelType.GameOverPanel);
        });

        btn_skill_pugong = contentPane.GetChild("btn_skill_pugong").asButton;
        btn_skill_hudun = contentPane.GetChild("btn_skill_hudun").asButton;
        btn_skill_zhuanlun = contentPane.GetChild("btn_skill_zhuanlun").asButton;
        btn_skill_dazhao = contentPane.GetChild("btn_skill_dazhao").asButton;
        // Each skill click keeps the same order: check ready, clear the flag, fire the skill, then
        // start the cooldown. Clearing the flag first is what makes the cooldown call start a
        // tween instead of returning early.
        btn_skill_pugong.onClick.Add(() =>
        {
            if (ispugong)
            {
                Debug.Log("普通攻击==================== ");
                ispugong = false;
                PlayerManager.Instance.OnPuTongAttack();
                isClickPuGong();
            }
            else
            {
                Debug.Log("普通攻击 没有冷却好");
            }
        });

        btn_skill_hudun.onClick.Add(() =>
        {
            if (ishudun)
            {
                ishudun = false;
                PlayerManager.Instance.OnHuDun();
                isClickHuDun();
            }
        });
        btn_skill_zhuanlun.onClick.Add(() =>
        {
            if (isxuanzhuan)
            {
                isxuanzhuan = false;
                PlayerManager.Instance.OnXuanZhuan();
                isClickXuanzhuan();
            }
        });
        btn_skill_dazhao.onClick.Add(() =>
        {
            if (isdazhao)
            {
                isdazhao = false;
                PlayerManager.Instance.OnDaZhao();
                isClickDaZhao();
            }
        });
        _text = contentPane.GetChild("n9").asTextField;
        _joystick = new JoystickModule(contentPane);
        // onMove supplies the stick angle in context.data; onEnd fires on release.
        _joystick.onMove.Add(__joystickMove);
        _joystick.onEnd.Add(__joystickEnd);

        contentPane.GetChild("txt_level").text = PlayerPrefs.GetInt(DataEvents.Data_game_level).ToString();
    }

    /// <summary>
    /// Redraws the left bar for a chest opponent and checks for a chest win. It returns at once
    /// when the boss has no BaoXiangItem, leaving the boss bar to OnChangeBlood.
    /// </summary>
    public void OnChangeBaoXiangBlood()
    {
        if (PlayerManager.Instance.Boss.GetComponent<BaoXiangItem>() == null)
        {
            return;
        }
        int blood = (int)PlayerManager.Instance.Boss.GetComponent<BaoXiangItem>().blood;
        // Health can drop below zero; it is shown as 0.
        blood = blood < 0 ? 0 : blood;
        contentPane.GetChild("left_blood").text = blood.ToString();
        // blood is an int but boss_blood_total is a float, so fractions survive: 45 of 200 gives
        // 22.5, which lands in the red band.
        contentPane.GetChild("left_bar").asProgress.value = (100 * blood / boss_blood_total);
        // Colour bands: above 50 percent green, above 30 yellow, otherwise red.
        if ((100 * blood / boss_blood_total) > 50)
        {
            contentPane.GetChild("left_bar").asProgress.GetChild("bar").asImage.color = Color.green;
        }
        else if ((100 * blood / boss_blood_total) > 30)
        {
            contentPane.GetChild("left_bar").asProgress.GetChild("bar").asImage.color = Color.yellow;
        }
        else
        {
            contentPane.GetChild("left_bar").asProgress.GetChild("bar").asImage.color = Color.red;
        }

        // A chest win skips the camera sequence and opens the results after a plain 3-second
        // delay. It is scheduled once per match; later calls find the state already SUCCESS.
        if (PlayerManager.Instance.Player.GetComponent<TuoLuoItem>().blood > 0 && PlayerManager.Instance.Boss.GetComponent<BaoXiangItem>().blood <= 0 && _gameOverState != GameOverState.SUCCESS)
        {
            _gameOverState = GameOverState.SUCCESS;
            GameManager.Instance.currentUiManager.IsGameUIManager = false;
            GTween.DelayedCall(3).OnComplete(() =>
            {
                Debug.Log(Time.time + "  success===baoxiao======" + _gameOverState);
                GameToOtherPanel(UIPanelType.GameOverPanel);
            });
        }
    }

    /// <summary>
    /// Redraws the player bar. If the boss is a TuoLuoBossItem, it also redraws the boss bar and
    /// settles the match when exactly one side is at zero or below. With a chest boss it stops
    /// after the player bar. GameFuHuoPanel calls it again after a revive.
    /// </summary>
    public void OnChangeBlood()
    {
        int bloodPlayer = (int)PlayerManager.Instance.Player.GetComponent<TuoLuoItem>().blood;
        bloodPlayer = bloodPlayer < 0 ? 0 : bloodPlayer;
        contentPane.GetChild("right_blood").text = bloodPlayer.ToString();
        // Example: 90 of a 200 total gives 45, so the bar reads 45 and turns yellow.
        contentPane.GetChild("right_bar").asProgress.value = (100 * bloodPlayer / player_blood_total);
        if ((100 * bloodPlayer / player_blood_total) > 50)
        {
            contentPane.GetChild("right_bar").asProgress.GetChild("bar").asImage.color = Color.green;
        }
        else if ((100 * bloodPlayer / player_blood_total) > 30)
        {
            contentPane.GetChild("right_bar").asProgress.GetChild("bar").asImage.color = Color.yellow;
        }
        else
        {
            contentPane.GetChild("right_bar").asProgress.GetChild("bar").asImage.color = Color.red;
        }

        if (PlayerManager.Instance.Boss.GetComponent<TuoLuoBossItem>() == null)
        {
            return;
        }
        int bloodBoss = (int)PlayerManager.Instance.Boss.GetComponent<TuoLuoBossItem>().blood;
        bloodBoss = bloodBoss < 0 ? 0 : bloodBoss;
        contentPane.GetChild("left_blood").text = bloodBoss.ToString();
        contentPane.GetChild("left_bar").asProgress.value = (100 * bloodBoss / boss_blood_total);
        if ((100 * bloodBoss / boss_blood_total) > 50)
        {
            contentPane.GetChild("left_bar").asProgress.GetChild("bar").asImage.color = Color.green;
        }
        else if ((100 * bloodBoss / boss_blood_total) > 30)
        {
            contentPane.GetChild("left_bar").asProgress.GetChild("bar").asImage.color = Color.yellow;
        }
        else
        {
            contentPane.GetChild("left_bar").asProgress.GetChild("bar").asImage.color = Color.red;
        }


        // If both sides are at zero, neither branch matches and the match goes on.
        if (PlayerManager.Instance.Player.GetComponent<TuoLuoItem>().blood > 0 && PlayerManager.Instance.Boss.GetComponent<TuoLuoBossItem>().blood <= 0)
        {
            // This branch has no SUCCESS check, but the isOpenOverUI flag in OnMoveCamera stops
            // the ending sequence from starting twice.
            _gameOverState = GameOverState.SUCCESS;
            GameManager.Instance.currentUiManager.IsGameUIManager = false;
            OnMoveCamera(PlayerManager.Instance.Player, true);
            Debug.Log("success=========" + _gameOverState);
        }
        else if (PlayerManager.Instance.Player.GetComponent<TuoLuoItem>().blood <= 0 && PlayerManager.Instance.Boss.GetComponent<TuoLuoBossItem>().blood > 0)
        {
            // A spare revive opens the revive panel instead of ending the match; its countdown or
            // ad decides what follows.
            if (fuhuo_number > 0)
            {
                fuhuo_number--;
                Debug.Log("失败复活===" + _gameOverState);
                GameManager.Instance.currentUiManager.IsGameUIManager = false;
                GameToOtherPanel(UIPanelType.GameFuHuoPanel);
            }
            else
            {
                Debug.Log("失败==" + _gameOverState);
                GameManager.Instance.currentUiManager.IsGameUIManager = false;
                OnMoveCamera(PlayerManager.Instance.Boss, true);
            }
        }
    }

    /// <summary>
    /// Plays the ending shot around target, then opens the results panel; isEffect also spawns the
    /// victory effect at target for 3 seconds.
    /// </summary>
    private void OnMoveCamera(GameObject target, bool isEffect)
    {
        if (isOpenOverUI == false)
        {
            isOpenOverUI = true;
           
            if (isEffect)
            {
                GameObject preFab = GameObject.Instantiate(Resources.Load<GameObject>(ResPath.effect_shengli));
                preFab.transform.position = target.transform.position;
                GameObject.Destroy(preFab, 3);
            }
            // After 0.2 s the game runs at 0.6 speed. Meanwhile the camera pitches to 30 degrees
            // over 1 s and moves toward target over 1.5 s.
            GTween.DelayedCall(0.2f).OnComplete(() =>
             {
                 Time.timeScale = 0.6f;
                 Vector3 camNow = Camera.main.transform.position;
                 Vector3 camOffset = new Vector3(0, 2, -3);
                 float camTime = 0;
                 //camera rotate
                 Camera.main.transform.DOLocalRotate(new Vector3(30, 0, 0), 1);
                 GTween.To(camNow, camOffset, 1.5f).OnUpdate((GTweener tweener) =>
                 {
                     camTime += Time.deltaTime;
                     // camTime grows by the frame delta, so the (0,0,-3) term starts at -4.5 on z
                     // and shrinks toward zero as camTime nears 1.5. This pulls the camera in
                     // while the tweened offset runs from camNow to (0,2,-3).
                     Camera.main.transform.position = target.transform.position + tweener.value.vec3 + new Vector3(0, 0, -3) * (1.5f - camTime);

                 }).OnComplete(() =>
                         {
                             // Normal game speed comes back only here, once the shot finishes.
                             GameToOtherPanel(UIPanelType.GameOverPanel);
                             Time.timeScale = 1;
                         });
             });
        }
    }
    /// <summary>
    /// Stores the stick angle plus 90 as the yaw RotateSpeed turns to, so a reading of 0 becomes 90
    /// degrees.
    /// </summary>
    void __joystickMove(EventContext context)
    {
        degree = (float)context.data + 90;
        _text.text = degree + "";
        ismove = true;
        isTouchEnd = false;
        // Every move schedules this check, but the first one to run sets the PlayerPrefs key, so
        // the attack guide shows only once.
        GTween.DelayedCall(1).OnComplete(() =>
        {
            if (PlayerPrefs.HasKey(GuideEvents.Fire_PuGong_guide) == false)
            {
                PlayerPrefs.SetInt(GuideEvents.Fire_PuGong_guide, 1);
                OpenGuide("靠近敌方陀螺时，点击普通攻击\n通过技能打败敌方陀螺", btn_skill_pugong.position, () =>
                {
                    //点击
                    PlayerManager.Instance.OnPuTongAttack();

                });
            }
        });
    }

    private GButton headbar;
    /// <summary>
    /// Places one shared head bar at the screen point of worldPos, creating it on first use and
    /// keeping it within the root view.
    /// </summary>
    public void SetTipsPos(Vector3 worldPos)
    {
        if (headbar == null)
        {
            headbar = UIPackage.CreateObject("Res_Common", "HeadBar").asButton;
            GRoot.inst.AddChild(headbar);
        }
        headbar.title = "100";
        Vector3 viewPos = Camera.main.WorldToScreenPoint(worldPos);
        // Unity screen y starts at the bottom and FairyGUI's at the top, so y is flipped before
        // converting to root-local space.
        viewPos.y = Screen.height - viewPos.y;
        Vector2 uiPoint = GRoot.inst.GlobalToLocal(viewPos) + new Vector2(0, 50);
        float x_space = 200;
        float y_space = 50;
        // Off-screen points are pulled back inside with a margin. For x, 0 or below becomes 200,
        // and anything past the width becomes width minus 200. For y, the same is done with a
        // margin of 50.
        if (uiPoint.x <= 0)
        {
            uiPoint.x = x_space;
        }
        if (uiPoint.y <= 0)
        {
            uiPoint.y = y_space;
        }

        if (uiPoint.y > GRoot.inst.height)
        {
            uiPoint.y = GRoot.inst.height - y_space;
        }
        if (uiPoint.x > GRoot.inst.width)
        {
            uiPoint.x = GRoot.inst.width - x_space;
        }
        headbar.position = uiPoint;
    }

    void __joystickEnd()
    {
        _text.text = degree + "";
        ismove = false;
        isTouchEnd = true;
    }

    // Update is called once per frame
    protected override void OnUpdate()
    {
        // Steering acts on the player cached in OnShown.
        RotateSpeed(player);

        if (isTouchEnd)
        {
            // After release the forward force is Count_auto_speed, a quarter of the push applied
            // while steering.
            PlayerManager.Instance.Player.GetComponent<Rigidbody>().AddForce(
                (PlayerManager.Instance.Player.transform.forward).normalized * DataEvents.Count_auto_speed, ForceMode.Force);
        }
        // Button sounds are audible only while a skill is ready; during cooldown or while locked
        // the scale is 0.
        btn_skill_dazhao.soundVolumeScale = isdazhao ? 0.2f : 0;
        btn_skill_hudun.soundVolumeScale = ishudun ? 0.2f : 0;
        btn_skill_pugong.soundVolumeScale = ispugong ? 0.2f : 0;
        btn_skill_zhuanlun.soundVolumeScale = isxuanzhuan ? 0.2f : 0;
    }

    //重置撞击物角度
    public void RotateSpeed(GameObject _player)
    {
        // While the stick is held, turns the player to the stick yaw and pushes it forward with
        // four times the base force.
        if (ismove)
        {
            // The step is so large that RotateTowards reaches endRotation in one call, so the turn
            // is effectively instant.
            float turnSpeed = 100000f;//转身速度
            var endRotation = Quaternion.Euler(0, degree, 0);
            _player.transform.rotation = Quaternion.RotateTowards(_player.transform.rotation, endRotation, turnSpeed);

            float pushScale = 4;
            _player.GetComponent<Rigidbody>().AddForce((_player.transform.forward).normalized * pushScale * DataEvents.Count_auto_speed, ForceMode.Force);
        }
    }

    /// <summary>
    /// Resets per-match state on each showing: outcome, revive count, end-sequence guard, icons and
    /// the cached player. Both bar methods are then called, and each skips the opponent type it
    /// does not handle.
    /// </summary>
    protected override void OnShown()
    {
        isOpenOverUI = false;
        game_level = PlayerPrefs.GetInt(DataEvents.Data_game_level);
        skin_id = PlayerPrefs.GetInt(DataEvents.Data_player_skin);
        SetIcon();
        fuhuo_number = 1;
        _gameOverState = GameOverState.FAILED;
        player = PlayerManager.Instance.Player;
        Debug.Log("player name == " + player.name);
        CameraMove.Instance.OnStartToEndCamera();
        _uiManager.IsGameUIManager = true;
        AdsManager.Instance.OnGameStarted(game_level.ToString());
        // Captures full health as the 100% reference for the bars, before they are drawn below.
        player_blood_total = (int)PlayerManager.Instance.Player.GetComponent<TuoLuoItem>().blood;
        // When there is no TuoLuoBossItem, the opponent is taken to be a chest.
        if (PlayerManager.Instance.Boss.GetComponent<TuoLuoBossItem>())
        {
            boss_blood_total = (int)PlayerManager.Instance.Boss.GetComponent<TuoLuoBossItem>().blood;
        }
        else
        {
            boss_blood_total = (int)PlayerManager.Instance.Boss.GetComponent<BaoXiangItem>().blood;
        }
        OnChangeBlood();
        OnChangeBaoXiangBlood();

        // Normal attack starts ready with its overlay clear; the other three start fully covered.
        OnInit();

        // After two seconds the other cooldowns begin. Normal attack is already ready, so its call
        // returns at once. A locked skill starts no tween and stays unusable.
        GTween.DelayedCall(2).OnComplete(() =>
        {
            isClickPuGong();
            isClickDaZhao();
            isClickHuDun();
            isClickXuanzhuan();
        });

        if (PlayerPrefs.HasKey(GuideEvents.Fire_Joy_guide) == false)
        {
            PlayerPrefs.SetInt(GuideEvents.Fire_Joy_guide, 1);
            Vector3 vTemp = new Vector3(100, 100, 0);
            OpenGuide("通过虚拟摇杆来移动陀螺", contentPane.GetChild("joystick").asButton.position + vTemp, () =>
            {
            });
        }
        IsCheckLock();
    }

    /// <summary>
    /// The lock shows while the level is below the skin's unlock level; from that level on the
    /// cooldown starts and the skill charges.
    /// </summary>
    private void IsCheckLock()
    {
        btn_skill_pugong.GetChild("lock").visible = false;
        btn_skill_zhuanlun.GetChild("lock").visible = false;
        Debug.Log("sss===" + game_level + "   " + DataManager.SkinBase_cfg[skin_id].Skill2);
        btn_skill_hudun.GetChild("lock").visible = game_level < DataManager.SkinBase_cfg[skin_id].Skill2;
        btn_skill_dazhao.GetChild("lock").visible = game_level < DataManager.SkinBase_cfg[skin_id].Skill3;
    }

    private void SetIcon()
    {
        contentPane.GetChild("btn_left_icon").asButton.icon = ResPath.Res_Common + PlayerManager.Instance.bossName;
        contentPane.GetChild("btn_right_icon").asButton.icon = ResPath.Res_Common + DataManager.OnGetSkinName(skin_id);
    }

    /// <summary>
    /// Returns true if the skill is ready. Otherwise it starts a cooldown over Count_pugong_time
    /// and returns false. The overlay fill runs from 1 to 0 (a tween value of 25 gives 0.75), and
    /// the ready flag is set when the tween completes.
    /// </summary>
    bool isClickPuGong()
    {
        if (ispugong == true)
        {
            return ispugong;
        }
        else
        {
            GTween.To(0, 100, DataEvents.Count_pugong_time).OnUpdate((GTweener tweener) =>
              {
                  btn_skill_pugong.GetChild("n3").asImage.fillAmount = 1f - tweener.value.x / 100;
              }).OnComplete(() =>
               {
                   ispugong = true;
               });
            return false;
        }
    }
    /// <summary>
    /// Same cooldown pattern, but it starts only once the level reaches the skin's Skill3 unlock;
    /// below that the flag stays false and clicks do nothing.
    /// </summary>
    bool isClickDaZhao()
    {
        if (isdazhao == true)
        {
            return isdazhao;
        }
        else
        {
            if(game_level >= DataManager.SkinBase_cfg[skin_id].Skill3)
            {
                GTween.To(0, 100, DataEvents.Count_xuanzhuan_time).OnUpdate((GTweener tweener) =>
                {
                    btn_skill_dazhao.GetChild("n3").asImage.fillAmount = 1f - tweener.value.x / 100;
                }).OnComplete(() =>
                {
                    isdazhao = true;
                });
            }        
            return false;
        }
    }
    /// <summary>
    /// Same pattern, gated on the skin's Skill2 unlock level.
    /// </summary>
    bool isClickHuDun()
    {
        if (ishudun == true)
        {
            return ishudun;
        }
        else
        {
            if(game_level >= DataManager.SkinBase_cfg[skin_id].Skill2)
            {
                GTween.To(0, 100, DataEvents.Count_hudun_time).OnUpdate((GTweener tweener) =>
                {

                    btn_skill_hudun.GetChild("n3").asImage.fillAmount = 1f - tweener.value.x / 100;
                }).OnComplete(() =>
                {
                    ishudun = true;
                });
            }       
            return false;
        }
    }
    /// <summary>
    /// Same pattern with no unlock check.
    /// </summary>
    bool isClickXuanzhuan()
    {
        if (isxuanzhuan == true)
        {
            return isxuanzhuan;
        }
        else
        {

            GTween.To(0, 100, DataEvents.Count_dazhao_time).OnUpdate((GTweener tweener) =>
            {

                btn_skill_zhuanlun.GetChild("n3").asImage.fillAmount = 1f - tweener.value.x / 100;
            }).OnComplete(() =>
            {
                isxuanzhuan = true;
            });
            return false;
        }
    }

    private void OnInit()
    {
        ispugong = true;
        btn_skill_pugong.GetChild("n3").asImage.fillAmount = 0;
        btn_skill_dazhao.GetChild("n3").asImage.fillAmount = 1;
        btn_skill_hudun.GetChild("n3").asImage.fillAmount = 1;
        btn_skill_zhuanlun.GetChild("n3").asImage.fillAmount = 1;
    }

    /// <summary>
    /// Pops a floating damage number over _target that rises 200 units over 1 s and is then
    /// disposed. It is magenta for a target with TuoLuoItem and red otherwise. The value is
    /// truncated, so 12.7 shows as -12.
    /// </summary>
    public void UptateSetXY(Transform _target, float _blood)
    {
        GComponent gcom_bar = UIPackage.CreateObject("GameFirePanel", "bloodui").asCom;
        GRoot.inst.AddChild(gcom_bar);
        if (_target.GetComponent<TuoLuoItem>())
        {
            gcom_bar.GetChild("title").asTextField.color = Color.magenta;
        }
        else
        {
            gcom_bar.GetChild("title").asTextField.color = Color.red;
        }
        gcom_bar.GetChild("title").text = "-" + (int)_blood;
        // transform position to screen position
        Vector3 viewPos = Camera.main.WorldToScreenPoint(_target.position);
        viewPos.y = Screen.height - viewPos.y;
        Vector2 uiPoint = GRoot.inst.GlobalToLocal(viewPos);
        // Centres the label horizontally on the target and lifts it 100 units above.
        gcom_bar.position = uiPoint + new Vector2(-gcom_bar.actualWidth / 2, -gcom_bar.height / 2 - 100);
        GTween.To(gcom_bar.position, gcom_bar.position + new Vector3(0, -200, 0), 1).OnUpdate((tweener) =>
        {
            gcom_bar.position = tweener.value.vec2;
        }).OnComplete(() =>
         {
             gcom_bar.Dispose();
         });
    }
}
