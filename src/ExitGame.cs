/*
 * Quits the app on a double press of Escape: the first press opens a window of about 0.5 s, and a
 * second press while the window is open calls Application.Quit. The component persists across
 * scene loads.
 */
using UnityEngine;

public class ExitGame : MonoBehaviour
{
    bool fading;
    float startFadingTime;
    float time_f;
    // Use this for initialization
    void Start()
    {
        time_f = 0;
        DontDestroyOnLoad(this);
    }

    // Update is called once per frame
    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            if (startFadingTime == 0)
            {
                startFadingTime = Time.time;
                fading = true;
            }
            else
            {
                Application.Quit();
                Debug.Log(" 退出游戏");
            }
        }
        if (fading)
        {
            time_f += Time.deltaTime;
            // Once more than 0.5 s of frame time has passed, startFadingTime is cleared, so the
            // next Escape press starts a new window instead of quitting.
            if (time_f > 0.5f)
            {
                startFadingTime = 0;
                time_f = 0;
                fading = false;
            }
        }
    }
}
