/*
 * Guide overlay that shows a hint text and moves its "btn" child to the given position. It
 * disposes itself on the first left mouse press after that.
 */
using FairyGUI;
using UnityEngine;

public class GuidePanel : GComponent
{
    public override void ConstructFromXML(FairyGUI.Utils.XML cxml)
    {
        base.ConstructFromXML(cxml);
    }
    public void OnOpenGuide(string msg, Vector3 btn, Callback callback)
    {
        GetChild("txt").text = msg;
        this.GetChild("btn").position = btn;
        this.GetChild("btn_close").onClick.Add(() =>
        {
        });
    }
    protected override void OnUpdate()
    {
        if (Input.GetMouseButtonDown(0))
        {
            GetChild("txt").text = "";


            this.Dispose();
        }


    }



}
