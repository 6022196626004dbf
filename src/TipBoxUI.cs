/*
 * A FairyGUI popup that centers itself on screen when built, plays its `"t_noads"` transition, and
 * then disposes itself.
 */
using FairyGUI;
using FairyGUI.Utils;
using UnityEngine;

public class TipBoxUI: GComponent
{
    public override void ConstructFromXML(XML cxml)
    {
        base.ConstructFromXML(cxml);

        position = new Vector3((GRoot.inst.width - this.width) / 2, (GRoot.inst.height - this.height) / 2, -1000);
        GetTransition("t_noads").Play(() => {
            Dispose();
        });


    }
}
