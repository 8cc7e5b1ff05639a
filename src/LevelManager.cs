/*
 * Picks, when the level starts, the player set whose number of players equals playersCount, shows
 * only that set and gives control to its first player. Each frame, Previous and Next move control
 * one player back or forward with wraparound, once per press, and Exit loads the start scene. The
 * first instance becomes main, and later ones disable themselves.
 */
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;

public class LevelManager : MonoBehaviour
{
    /// <summary>
    /// Static, so a value set before this scene loads is kept; Start compares it with each
    /// variant's player count.
    /// </summary>
    public static int playersCount = 1;

    public static LevelManager main;

    public PlayersSystem[] playersVariants;

    public PlayersSystem currentPlayersSystem;

    public Player currentPlayer;

    InputAction PreviousAction;
    InputAction NextAction;
    InputAction exitAction;

    bool prevPressed;
    bool nextPressed;

    int indexPlayer;
    void Awake()
    {
        if (main == null)
        {
            main = this;
        }
        else
        {
            // A second manager turns itself off, so its Update never runs and main stays the first
            // one.
            enabled = false;
        }
    }

    void Start()
    {
        PreviousAction = InputSystem.actions.FindAction("Previous");
        NextAction = InputSystem.actions.FindAction("Next");
        exitAction = InputSystem.actions.FindAction("Exit");

        for (int i = 0; i < playersVariants.Length; i++)
        {
            // Sets that do not match are deactivated; if several match, the last one becomes
            // current.
            if (playersVariants[i].players.Count == playersCount)
            {
                currentPlayersSystem = playersVariants[i];
                currentPlayer = currentPlayersSystem.players[0];
                currentPlayer.activeControl = true;
                currentPlayersSystem.gameObject.SetActive(true);
            }
            else
            {
                playersVariants[i].gameObject.SetActive(false);
            }
        }
    }
    void Update()
    {
        if (PreviousAction.IsPressed())
        {
            // The latch gives one switch per press rather than one per frame the button is held.
            if (!prevPressed)
            {
                PreviousPlayer();
                prevPressed = true;
            }
        }
        else
        {
            if (prevPressed)
            {
                prevPressed = false;
            }
        }

        if (NextAction.IsPressed())
        {
            if (!nextPressed)
            {
                NextPlayer();
                nextPressed = true;
            }
        }
        else
        {
            if (nextPressed)
            {
                nextPressed = false;
            }
        }

        if (exitAction.IsPressed())
        {
            SceneManager.LoadScene("StartScene");
        }
    }

    void PreviousPlayer()
    {
        // indexPlayer starts at 0, matching players[0] chosen in Start; with three players, going
        // back from 0 wraps to 2.
        indexPlayer--;
        if (indexPlayer < 0)
        {
            indexPlayer = currentPlayersSystem.players.Count - 1;
        }

        // The player losing control is switched off before the new one is switched on.
        if (currentPlayer != null)
        {
            currentPlayer.activeControl = false;
        }
        currentPlayer = currentPlayersSystem.players[indexPlayer];
        currentPlayer.activeControl = true;
    }
    void NextPlayer()
    {
        // With three players, going forward from 2 wraps to 0.
        indexPlayer++;
        if (indexPlayer >= currentPlayersSystem.players.Count)
        {
            indexPlayer = 0;
        }

        if (currentPlayer != null)
        {
            currentPlayer.activeControl = false;
        }
        currentPlayer = currentPlayersSystem.players[indexPlayer];
        currentPlayer.activeControl = true;
    }
}
