/*
 * Shows the end-of-run panel, comparing this run's turns and kills from SurvivalManager with the
 * best values stored in PlayerPrefs.
 */
using UnityEngine;
using UnityEngine.UI;

public class GameOver : MonoBehaviour 
{ 
    private int turnsHighScore;
    private int killsHighScore;

    public GameObject gameOverPanel;

    public Text currentTurns;
    public Text currentKills;
    public Text turnsText;
    public Text killsText;

    private const string TURNS_KEY = "HighScore_Turns";
    private const string KILLS_KEY = "HighScore_Kills";
    public static GameOver instance;

    void Start()
    {
        instance = this;
        gameOverPanel.SetActive(false);
    }

    public void EndGame()
    {
        // Sets the static TurnManager.gameOver flag before the panel is filled.
        TurnManager.gameOver = true;
        gameOverPanel.SetActive(true);
        turnsText.text = "Most Turns: " + GetTurns().ToString();
        killsText.text = "Most Kills: " + GetKills().ToString();

        currentTurns.text = "You Made it to Turn: " + SurvivalManager.turnCount.ToString();
        currentKills.text = "Having slain:" + SurvivalManager.kills.ToString() + " Enemies";
    }

    public int GetTurns()
    {
        // A missing key reads as 0. Only a strictly higher count replaces the stored best, and the
        // getter writes it as a side effect. For example, a stored 12 and a run of 15 stores 15
        // and returns 15.
        int prev = PlayerPrefs.GetInt(TURNS_KEY);
        if (SurvivalManager.turnCount > prev)
        {
            PlayerPrefs.SetInt(TURNS_KEY, SurvivalManager.turnCount);
            return SurvivalManager.turnCount;
        }

        return prev;
    }

    public int GetKills()
    {
        int prev = PlayerPrefs.GetInt(KILLS_KEY);
        if(SurvivalManager.kills > prev)
        {
            PlayerPrefs.SetInt(KILLS_KEY, SurvivalManager.kills);
            return SurvivalManager.kills;
        }
        return prev; 
    }

    public static void ResetHighScore()
    {
        // Resets both stored bests to 0, so any later run with at least one turn or kill beats
        // them.
        PlayerPrefs.SetInt(KILLS_KEY, 0);
        PlayerPrefs.SetInt(TURNS_KEY, 0);
    }
}
