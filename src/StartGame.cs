/*
 * Bootstraps the game: when no GameManager exists yet, it initializes data and instantiates the
 * GameManager prefab.
 */
using UnityEngine;


public class StartGame : MonoBehaviour
{
    void Start()
    {
        OnWaitGame();
    }

    void OnWaitGame()
    {
        if (GameManager.Instance == null)
        {

            DataManager.OnInitData();

            GameObject game_manager = Resources.Load<GameObject>("GameManager");
            Instantiate(game_manager);
        }
    }



}
