/*
 * Shows the matchup while the load transition plays, with the boss icon on the right and the
 * player's skin on the left, then switches to the battle panel when the transition ends.
 */
using FairyGUI;
using UnityEngine;

public class GameLoadPanel : BasePanel
{
    Transition t_load;
    public GameLoadPanel(string packageName, UIPanelType uiPanelType, UIManager uiManager) : base(packageName, uiPanelType, uiManager)
    {
    }

    protected override void OnInitPannel()
    {
        t_load = contentPane.GetTransition("t_load");
    }

    protected override void OnShown()
    {
        t_load.Play(() =>
        {
            GameToOtherPanel(UIPanelType.GameFirePanel);
        });
        contentPane.GetChild("right").asLoader.url = ResPath.Res_Common + PlayerManager.Instance.bossName;
        contentPane.GetChild("left").asLoader.url = ResPath.Res_Common + DataManager.OnGetSkinName(PlayerPrefs.GetInt(DataEvents.Data_player_skin));
    }


    protected override void OnUpdate()
    {
    }
}
