/*
 * Wires a button that logs the first multiple of four above _at_game_level together with the three
 * numbers before it, while Update writes deviceId into a text label every frame.
 */
using UnityEngine;
using UnityEngine.UI;

public class GetAndroidDeviceId : MonoBehaviour
{

    public int _at_game_level = 3;

    string deviceId;
    void Awake()
    {

    }

    // Use this for initialization
    void Start()
    {

        btn.onClick.AddListener(GetDeviceId);
    }
    // Update is called once per frame
    void Update()
    {
        tt.text = "deviceId:" + deviceId;
    }

    public Button btn;
    public Text tt;

    void OAIDInit()
    {
        AndroidJavaClass ajc = new AndroidJavaClass("com.jalrovio.androidutils.OaidUtil");
        ajc.CallStatic("init");
    }



    void GetDeviceId()
    {
        for (int i = 1; i < 1000; i++)
        {
            // With _at_game_level 3, i = 4 is the first match, logging box=4 three=3 two=2 one=1.
            if (i % 4 == 0 && i > _at_game_level)
            {
                Debug.Log("box=" + i + "  three=" + (i - 1) + "    two=" + (i - 2) + "  one=" + (i - 3));
                return;
            }
        
        }
    }
}
