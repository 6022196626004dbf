/*
 * Shows the update notice from `CheckUpdataApp.Instance.appContent`. Both buttons return to
 * `MainPanel`, and the update button also opens `appUrl` in the browser.
 */
using FairyGUI;
using UnityEngine;

public class UpdatePanel : BasePanel
{
    public UpdatePanel(string packageName, UIPanelType uiPanelType, UIManager uiManager) : base(packageName, uiPanelType, uiManager)
    {
    }

    protected override void OnInitPannel()
    {
        contentPane.GetChild("btn_close").onClick.Add(() => {
            ToOtherPanel(UIPanelType.MainPanel);
        });

        contentPane.GetChild("btn_update").onClick.Add(() => {
            ToOtherPanel(UIPanelType.MainPanel);
            Application.OpenURL(CheckUpdataApp.Instance.appContent.appUrl);
        });
    }

    protected override void OnShown()
    {
        // Set on every show, so the text follows the latest loaded content.
        contentPane.GetChild("txt_update").text = CheckUpdataApp.Instance.appContent.content;
    }
}
