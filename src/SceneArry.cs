/*
 * Shows one entry of sceneArrys and hides the rest, choosing it from the scene id saved in
 * PlayerPrefs, the same key AdsManager uses as a build index. With an id of 1, only element 1
 * stays active; an id outside the array leaves every entry hidden.
 */
using UnityEngine;

public class SceneArry : MonoBehaviour
{
    public static SceneArry Instance;

    public GameObject[] sceneArrys;
    // Start is called before the first frame update
    void Awake()
    {
        Instance = this;
    }

    private void Start()
    {
        OnShowScene(PlayerPrefs.GetInt(DataEvents.Data_Select_Scene_id));
    }
    /// <summary>
    /// 显示场景
    /// </summary>
    public void OnShowScene(int showIndex)
    {
        for (int i = 0; i < sceneArrys.Length; i++)
        {
            if (i == showIndex)
            {
                sceneArrys[i].SetActive(true);
            }
            else
            {
                sceneArrys[i].SetActive(false);
            }
        }
    }
}
