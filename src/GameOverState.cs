// 一局的结果
public enum GameOverState
{
    /// <summary>
    /// SUCCESS is 0, so an unset GameOverState reads as SUCCESS.
    /// </summary>
    SUCCESS,
    FAILED
}
