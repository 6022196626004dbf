/*
 * Holds the FairyGUI panels of the current screen, keyed by UIPanelType, and a stack of
 * full-screen mask layers. The constructor registers the tip box and guide packages with their
 * extension classes. MainUIManager and GameUIManager each dispose any existing panels, fill the
 * dictionary with their screen's panels, show the first one and switch the background music.
 * OnPanelMask pushes a new mask when showing and disposes the newest one when hiding.
 */
using System.Collections.Generic;
using UnityEngine;
using FairyGUI;


public class UIManager
{
    public bool IsGameUIManager;
    public Dictionary<UIPanelType, BasePanel> UIPanelDict;
    //遮罩层
    public List<GComponent> PanelMasks = new List<GComponent>();
    public UIPanelType currentGamePanel;
    public UIManager()
    {
        UIPanelDict = new Dictionary<UIPanelType, BasePanel>();
        loadTipBoxUI();
    }
    void loadTipBoxUI()
    {
        UIPackage.AddPackage("UI/TipBoxUI");
        // Binds the package's Main component to the TipBoxUI class, so objects created from that
        // URL are instances of it; the package must be added first.
        UIObjectFactory.SetPackageItemExtension("ui://TipBoxUI/Main", typeof(TipBoxUI));

        UIPackage.AddPackage("UI/GuidePanel");
        UIObjectFactory.SetPackageItemExtension("ui://GuidePanel/Main", typeof(GuidePanel));
    }


    public void ClearDict()
    {
        foreach (KeyValuePair<UIPanelType, BasePanel> item in UIPanelDict)
        {
            item.Value.Dispose();
        }
        UIPanelDict.Clear();
        // Pops only the newest mask, if there is one.
        OnPanelMask(currentGamePanel, false);
    }
    /// <summary>
    /// 游戏开始界面
    /// </summary>
    public void MainUIManager()
    {
        IsGameUIManager = false;
        // Dictionary.Add throws on a duplicate key, so any panels from the previous screen must be
        // cleared first.
        if (UIPanelDict.Count != 0)
        {
            ClearDict();
        }
        UIPanelDict.Add(UIPanelType.MainPanel, new MainPanel("MainPanel", UIPanelType.MainPanel, this));
        UIPanelDict.Add(UIPanelType.SetPanel, new SetPanel("SetPanel", UIPanelType.SetPanel, this));
        UIPanelDict.Add(UIPanelType.ShopPanel, new ShopPanel("ShopPanel", UIPanelType.ShopPanel, this));
        UIPanelDict.Add(UIPanelType.UpdatePanel, new UpdatePanel("UpdatePanel", UIPanelType.UpdatePanel, this));
        UIPanelDict.Add(UIPanelType.AddPanel, new AddPanel("AddPanel", UIPanelType.AddPanel, this));
        UIPanelDict.Add(UIPanelType.OfflinePanel, new OfflinePanel("OfflinePanel", UIPanelType.OfflinePanel, this));

        UIPanelDict[UIPanelType.MainPanel].Show();
        // The main screen uses BGM 0 and the game screen BGM 1; here the switch happens only when
        // the audio manager exists.
        if (GameManager.Instance.audioSourceManager != null)
        {
            GameManager.Instance.audioSourceManager.ChangeBGM(0);
        }
    }
    /// <summary>
    /// 正式游戏界面
    /// </summary>
    public void GameUIManager()
    {
        if (UIPanelDict.Count != 0)
        {
            ClearDict();
        }
        GameManager.Instance.audioSourceManager.ChangeBGM(1);
        UIPanelDict.Add(UIPanelType.GameLoadPanel, new GameLoadPanel("GameLoadPanel", UIPanelType.GameLoadPanel, this));
        UIPanelDict.Add(UIPanelType.GameFirePanel, new GameFirePanel("GameFirePanel", UIPanelType.GameFirePanel, this));
        UIPanelDict.Add(UIPanelType.GameFuHuoPanel, new GameFuHuoPanel("GameFuHuoPanel", UIPanelType.GameFuHuoPanel, this));
        UIPanelDict.Add(UIPanelType.GameOverPanel, new GameOverPanel("GameOverPanel", UIPanelType.GameOverPanel, this));
        UIPanelDict[UIPanelType.GameLoadPanel].Show();

    }
    public void OnPanelMask(UIPanelType otherType, bool isShow)
    {
        if (isShow)
        {
            GComponent panelMask = UIPackage.CreateObject("Res_Common", "MaskPanel").asCom;
            panelMask.MakeFullScreen();
            // Sorting order 2 places the mask above UI objects left at the default order of 0.
            panelMask.sortingOrder = 2;
            GRoot.inst.AddChild(panelMask);
            PanelMasks.Add(panelMask);
            Debug.Log(" ==================== " + otherType);//声明另一个panel的name
            // For the shop, the main panel is hidden and the mask's image made fully transparent,
            // so the mask stays in place but is not visible.
            if (otherType == UIPanelType.ShopPanel)
            {
                UIPanelDict[UIPanelType.MainPanel].Hide();
                panelMask.GetChild("n0").asImage.alpha = 0;
            }
        }
        else if (PanelMasks.Count > 0)
        {
            // Masks are removed last in, first out, and hiding with an empty stack does nothing.
            PanelMasks[PanelMasks.Count - 1].Dispose();
            PanelMasks.Remove(PanelMasks[PanelMasks.Count - 1]);
        }
    }
}
