// 所有界面的基类：首次显示时加载自己的 FairyGUI 包，负责界面之间的切换、遮罩、提示和引导
using FairyGUI;
using UnityEngine;

public class BasePanel : Window
{
    protected string _packageName;
    protected UIPanelType _uiPanelType;
    protected UIManager _uiManager;

    public BasePanel(string packageName, UIPanelType uiPanelType, UIManager uiManager)
    {
        _packageName = packageName;
        _uiPanelType = uiPanelType;
        _uiManager = uiManager;
        name = packageName;
        // 弹窗在遮罩(sortingOrder 2)之上，两组的主界面在遮罩之下
        if (uiPanelType != UIPanelType.MainPanel && uiPanelType != UIPanelType.GameFirePanel)
        {
            sortingOrder = 3;
        }
    }

    protected override void OnInit()
    {
        UIPackage.AddPackage("UI/" + _packageName);
        contentPane = UIPackage.CreateObject(_packageName, "Main").asCom;
        contentPane.MakeFullScreen();
        OnInitPannel();
    }

    /// <summary>
    /// Runs once, on the first show, after contentPane is set.
    /// </summary>
    protected virtual void OnInitPannel()
    {
    }

    /// <summary>
    /// 菜单组的界面切换，主界面为 MainPanel
    /// </summary>
    protected void ToOtherPanel(UIPanelType type)
    {
        ChangePanel(type, UIPanelType.MainPanel);
    }

    /// <summary>
    /// 游戏组的界面切换，主界面为 GameFirePanel
    /// </summary>
    protected void GameToOtherPanel(UIPanelType type)
    {
        ChangePanel(type, UIPanelType.GameFirePanel);
    }

    /// <summary>
    /// Going to the set's main panel hides this one and pops the newest mask; going anywhere else
    /// pushes a mask for the target. The target is then shown.
    /// </summary>
    void ChangePanel(UIPanelType type, UIPanelType mainType)
    {
        if (type == mainType)
        {
            Hide();
            _uiManager.OnPanelMask(type, false);
        }
        else
        {
            _uiManager.OnPanelMask(type, true);
        }
        _uiManager.UIPanelDict[type].Show();
        _uiManager.currentGamePanel = type;
    }

    /// <summary>
    /// 关闭自己并去掉最新的遮罩
    /// </summary>
    protected void ToCloseSelfUI()
    {
        Hide();
        _uiManager.OnPanelMask(_uiPanelType, false);
    }

    /// <summary>
    /// 弹出动画：内容从 0.8 倍放大到原大小
    /// </summary>
    protected void OnScaleShow()
    {
        contentPane.SetScale(0.8f, 0.8f);
        GTween.To(0.8f, 1f, 0.2f).OnUpdate((GTweener tweener) =>
        {
            contentPane.SetScale(tweener.value.x, tweener.value.x);
        });
    }

    /// <summary>
    /// 提示框，TipBoxUI 自己居中并在动画结束后销毁
    /// </summary>
    public void OnSendTipBoxUI(string msg)
    {
        GComponent tip = UIPackage.CreateObject("TipBoxUI", "Main").asCom;
        tip.GetChild("txt").text = msg;
        GRoot.inst.AddChild(tip);
    }

    /// <summary>
    /// 新手引导，盖住全屏
    /// </summary>
    protected void OpenGuide(string msg, Vector3 pos, Callback callback)
    {
        GuidePanel guide = (GuidePanel)UIPackage.CreateObject("GuidePanel", "Main");
        guide.MakeFullScreen();
        GRoot.inst.AddChild(guide);
        guide.OnOpenGuide(msg, pos, callback);
    }
}
