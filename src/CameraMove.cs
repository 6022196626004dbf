/*
 * Moves the main camera, Camera1, between its own starting pose and the pose of Camera2, with both
 * poses captured once in Start. Going to the battle pose takes 1.5 s; returning takes 1 s and
 * calls PlayerManager to create the player when the rotation tween ends. Only one instance is kept
 * in the static Instance, and OnDisable clears it. M and E keys trigger the battle transition and
 * the shake for testing.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;

public class CameraMove : MonoBehaviour
{
    public static CameraMove Instance;

    [FormerlySerializedAs("camera1")]
    public Camera Camera1;

    public Camera Camera2;
    Vector3 startPos;
    Vector3 endPos;
    Vector3 startRotate;
    Vector3 endRotate;
    // Start is called before the first frame update
    void Start()
    {
        if (Instance == null)
        {
            Instance = this;
        }
        else
        { //不然就销毁自己
            Destroy(this.gameObject);
        }
        // Poses are read only here, so later changes to either camera's transform are not
        // reflected in the tween targets.
        startPos = Camera1.transform.position;
        endPos = Camera2.transform.position;
        startRotate = Camera1.transform.localEulerAngles;
        endRotate = Camera2.transform.localEulerAngles;
    }
    private void OnDisable()
    {
        if (Instance == this)
        {
            Instance = null; //销毁时要把存储的静态实例赋空值
        }
    }
    // Update is called once per frame
    void Update()
    {
        if (Input.GetKeyDown(KeyCode.M))
        {
            OnStartToEndCamera();
        }
        if (Input.GetKeyDown(KeyCode.E))
        {
            OnShakeCamera();
        }
    }

    //摄像机开始位置到战斗位置
    public void OnStartToEndCamera()
    {
        //位置
        Camera1.transform.DOLocalMove(endPos, 1.5f).OnComplete(delegate ()
        {
            Debug.Log("开始战斗");
        });
        Camera1.transform.DOLocalRotate(endRotate, 1.5f).OnComplete(delegate ()
        {
            Debug.Log("kaishi l ");
        });
    }
    //摄像机战斗位置到开始位置
    public void OnEndToStartCamera()
    {
        //位置
        Camera1.transform.DOLocalMove(startPos, 1f).OnComplete(delegate ()
        {
            Debug.Log("结束");
        });
        Camera1.transform.DOLocalRotate(startRotate, 1f).OnComplete(delegate ()
        {
            Debug.Log("结束 lllll ");
            // The player is created only once the return rotation finishes, about 1 s after
            // OnEndToStartCamera is called.
            PlayerManager.Instance.OnCreatePlayer();
        });
    }

    /// <summary>
    /// 震动
    /// </summary>
    public void OnShakeCamera()
    {
        // A short 0.2 s shake of at most 0.1 units per axis with fade-out, paired with a device
        // vibration from DataManager.
        Camera1.transform.DOShakePosition(0.2f, new Vector3(0.10f, 0.10f, 0.10F), 10, 90, false, true);
        DataManager.OnVibrate();
    }
}
