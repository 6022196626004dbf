// 界面类型：菜单一组（MainPanel 为主界面）与游戏一组（GameFirePanel 为主界面）
public enum UIPanelType
{
    /// <summary>
    /// MainPanel is 0, the value an unset UIPanelType holds.
    /// </summary>
    MainPanel,
    SetPanel,
    ShopPanel,
    UpdatePanel,
    AddPanel,
    OfflinePanel,
    GameLoadPanel,
    GameFirePanel,
    GameFuHuoPanel,
    GameOverPanel
}
