/*
 * Runs the start menu: its buttons change the player count kept in LevelManager.playersCount
 * within 1 to 4, show that many of the players objects, load the "House" scene or quit.
 */
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;

public class StartScreen : MonoBehaviour
{
    InputAction exitAction;
    public GameObject[] players;

    void Start()
    {
        exitAction = InputSystem.actions.FindAction("Exit");

        ActivatePlayer(LevelManager.playersCount);
    }

    void Update()
    {
        exitAction.IsPressed();
    }


    public void ExitGame()
    {
        Application.Quit();
    }

    public void StartGame()
    {
        SceneManager.LoadScene("House");
    }

    public void AddPlayer()
    {
        LevelManager.playersCount = Mathf.Clamp(LevelManager.playersCount + 1, 1, 4);
        ActivatePlayer(LevelManager.playersCount);
    }

    public void RemovePlayer()
    {
        LevelManager.playersCount = Mathf.Clamp(LevelManager.playersCount - 1, 1, 4);
        ActivatePlayer(LevelManager.playersCount);
    }

    /// <summary>
    /// Example: a count of 2 with four objects activates indices 0 and 1 and deactivates 2 and 3; a
    /// count above the array length activates all of them.
    /// </summary>
    private void ActivatePlayer(int count)
    {
        for(int i = 0; i < players.Length; i++)
        {
            if(i < count)
            {
                players[i].SetActive(true);
            }
            else
            {
                players[i].SetActive(false);
            }
        }
    }
}
