/*
 * Posts a form with a fixed channel, the app's package identifier and an OS code to the update
 * endpoint, then parses the JSON reply into Root and its nested Content. When the reply arrives
 * without a transport error and carries status 1, the server record is kept in appContent and its
 * versionName is compared with Application.version. isUpdateApp turns true only when the local
 * version is behind, so it is meaningful only after the request finishes. Start resets both flags
 * before starting the request, and Awake publishes the component through the static Instance.
 */
using Newtonsoft.Json;
using System.Collections;
using UnityEngine;

public class Content
{
    public int id { get; set; }
    public string name { get; set; }
    public string versionCode { get; set; }
    public string versionName { get; set; }
    public string channel { get; set; }
    public string packageName { get; set; }
    public int os { get; set; }
    public string content { get; set; }
    public int status { get; set; }
    public string appUrl { get; set; }
    public string created_at { get; set; }
    public string updated_at { get; set; }
}

public class Root
{
    public int status { get; set; }
    public string msg { get; set; }
    public Content content { get; set; }
}

public class CheckUpdataApp : MonoBehaviour
{

    public string os_android_ios;
    public static CheckUpdataApp Instance;
    private Root root;
    public bool isUpdateApp;//是否更新app
    public Content appContent;
    public string url = "https://updates.example/api/app/AppInfo";
    public bool isOpenUpdateUI;//是否第一次弹出升级提示框
    void Awake()
    {
        Instance = this;
    }
    void Start()
    {
        os_android_ios = "1";
        isUpdateApp = false;
        isOpenUpdateUI = false;
        StartCoroutine(checkUpdate());
    }


    void OnGUI()
    {

    }
    /// <summary>
    /// Runs as a coroutine: yield return www suspends it until the response or error arrives, and
    /// on an error both flags stay false.
    /// </summary>
    IEnumerator checkUpdate()
    {
        WWWForm form = new WWWForm();
        form.AddField("channel", "友盟");
        form.AddField("packageName", Application.identifier);
        form.AddField("os", os_android_ios);
        WWW www = new WWW(url, form);
        yield return www;
        if (www.error != null)
        {
            print("error is login:" + www.error);
        }
        else
        {
            print(www.text);
            string data = www.text;
            root = JsonConvert.DeserializeObject<Root>(data);
            Debug.Log("root=" + root.status + "   msg= " + root.msg);
            //是否在check状态
            if (root.status == 1)
            {
                appContent = root.content;
                isCheckUpdata(Application.version, root.content.versionName);
            }
        }
    }

    /// <summary>
    /// Compares numeric dot-separated parts left to right over the shorter length, e.g. client
    /// 1.2.9 vs server 1.3.0 gives true at the second part, 1.10 vs 1.9 stops at 10 &gt; 9 and
    /// gives false, and 1.2 vs 1.2.1 gives false. It reads the root field, so checkUpdate must have
    /// filled it, and the caller uses only isUpdateApp, not the return value.
    /// </summary>
    bool isCheckUpdata(string ClientVersion, string ServerVersion)
    {
        //将服务器api版本与本地apk版本进行比较
        string[] v_Client = ClientVersion.Split('.');
        string[] v_Server = ServerVersion.Split('.');
        // The server record's own status must be 1; any other value skips the comparison and
        // reports no update.
        if (root.content.status == 1)
        {
            for (int i = 0; i < v_Client.Length && i < v_Server.Length; i++)
            {
                //如果本地apk版本小于服务器api版本
                if (int.Parse(v_Client[i]) < int.Parse(v_Server[i]))
                {
                    Debug.Log("请更新版本== Show UI");
                    isUpdateApp = true;
                    return true;
                }
                if (int.Parse(v_Client[i]) > int.Parse(v_Server[i]))
                {
                    break;
                }
            }
        }
        Debug.Log("不用更新");
        return false;
    }

}
