/*
 * Keeps the static turn state shared across game modes: two players taking actions in Versus, the
 * NPC list and cube-turn budget in Encounter, and the setup of Dungeon. Start resets statics that
 * outlive scene loads, chooses the mode's UI and gathers the scene's NPC units. In Encounter, once
 * every action is taken HandleAttacks refreshes each face's tiles and runs NPC and party attacks;
 * when the action queue finishes, SurvivalModeTick ticks the NPCs and the survival timeline, and
 * NpcTurnEnd returns control to the player a second later. currentPlayerIndex is 1 during this NPC
 * phase and 0 for the player.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.Events;
using DG.Tweening;
using System;

public class TurnManager : MonoBehaviour
{
    public static TurnManager instance;

    public static List<Player> players;

    static int startingPlayer;
    public static int currentPlayerIndex;

    public static int currentTurn = 0;
    /// <summary>
    /// Actions left for the current Versus player, refilled from actionCount at each turn end.
    /// </summary>
    static int playerActionsLeft = 0;

    [SerializeField]
    public int setting_actionCount = 2;
    /// <summary>
    /// Static copy of setting_actionCount so static methods can refill turns.
    /// </summary>
    static int actionCount;

    /// <summary>
    /// Budget restored at every EndTurn; cubeTurnsLeft counts down with each TurnCube in Encounter.
    /// </summary>
    public static int cubeTurns = 2;
    public static int cubeTurnsLeft;

    static int currentRound = 0;

    public Text turnCount;
    public Text playerName;
    public Text actionsLeft;

    /// <summary>
    /// Static copies of the UI references for static methods; Start fills these three only in
    /// Versus.
    /// </summary>
    static Text TurnCount;
    static Text PlayerName;
    static Text ActionsLeft;

    public Image nextTurnMessage;
    static Image NextTurnBackground;
    static Text NextTurnText;

    static TurnManager manager;

    public GameMode mode;
    public static GameMode Mode;

    Dungeon_Pawn partyPawn;
    Dungeon_Pawn enemyPawns;

    public List<Unit> allUnits;

    public static List<Unit> NPCs;
    /// <summary>
    /// Update points this at the same list as NPCs every frame, not a copy, so it shows the static
    /// list in the Inspector.
    /// </summary>
    public List<Unit> npcs;

    static Side[] sides;

    public CanvasGroup encounter_ui;
    public CanvasGroup dungeon_ui;

    public enum GameMode
    {
        Versus,
        Encounter,
        Tutorial,
        Dungeon,
        ImprovedCombat
    }

    public static bool gameOver = false;

    void Awake()
    {
        instance = this;
    }
    
    void Start()
    {
        Mode = mode;
        gameOver = false;
        // The faces are found again, so a reloaded Base binds units to its own cube.
        sides = null;

        // A loaded save supplies the remaining cube turns; without one the full budget is used.
        cubeTurnsLeft = SaveLoadSystem.currentSave != null ? SaveLoadSystem.currentSave.turnsLeft : cubeTurns;
        actionCount = setting_actionCount;

		players = new List<Player>();
        players.Add(new Player(1, Color.blue));
        players.Add(new Player(2, Color.red));

        currentTurn = 1;
        playerActionsLeft = actionCount;
        manager = this;

        if (mode == GameMode.Versus)
        {
            // The random starting player is remembered so a round is counted each time play
            // returns to that player.
            currentPlayerIndex = RollFirstPlayer();
            startingPlayer = currentPlayerIndex;

            TurnCount = turnCount;
            PlayerName = playerName;
            ActionsLeft = actionsLeft;

            PlayerName.text = "Player " + (currentPlayerIndex + 1);
            TurnCount.text = "0";
            PlayerName.color = players[currentPlayerIndex].color;
            ActionsLeft.color = players[currentPlayerIndex].color;
        }
        else if(mode == GameMode.Encounter)
        {
            SwitchToEncounter();
            currentPlayerIndex = 0;
        }
        else if(mode == GameMode.Dungeon)
        {
            SwitchToDungeon();
            DungeonMaster.instance.StartNewDungeon();
        }

        NextTurnBackground = nextTurnMessage;
        if (NextTurnBackground != null)
        {
            NextTurnText = NextTurnBackground.GetComponentInChildren<Text>();
        }

        // Rebuilt from the scene's units flagged isNpc; SurvivalManager's Spawn and BossSpawn add
        // later arrivals.
        NPCs = new List<Unit>();

        Unit[] localUnits = FindObjectsOfType<Unit>();
        for (int i = 0; i < localUnits.Length; i++)
        {
            if (localUnits[i].isNpc)
            {
                NPCs.Add(localUnits[i]);
            }
        }

        if(mode == GameMode.Versus)
        {
            DisplayTurnNotification();
        }
    }

    public void RestartSurvival()
    {
        FadeIn.rend.gameObject.SetActive(true);
        FadeIn.FadeOut(() => 
        {
            SceneManager.LoadScene("Base");
            SceneManager.LoadScene("Survival", LoadSceneMode.Additive);
        });
    }

    public void ExitToMenu()
    {
        Debug.Log("Exit to menu");

        FadeIn.rend.gameObject.SetActive(true);
        FadeIn.FadeOut(() =>
        {
            SceneManager.LoadScene("DungeonMenu");
        });
    }

    int RollFirstPlayer()
    {
        // Reseeds Unity's global generator from the clock's millisecond, 0 to 999, which resets
        // the sequence every later UnityEngine.Random call draws from.
        UnityEngine.Random.InitState(DateTime.Now.Millisecond);
        return UnityEngine.Random.Range(0, players.Count);
    }

    void Update()
    {
        npcs = NPCs;
    }

    public void ClearNPCs()
    {
        // Iterates npcs, which Update keeps pointing at NPCs.
        foreach (var npc in npcs)
        {
            // Entries the cube's rebuild already took with their tiles are skipped.
            if (npc != null) Destroy(npc.gameObject);
        }

        // Both fields point at one new list so they stay in step.
        npcs = NPCs = new List<Unit>();
    }

    public void ResetTurns()
    {
    }

    public static void TakeAction()
    {
        // In Versus, the last action ends the turn before the label is written and EndTurn refills
        // the count, so with two actions the label reads 1/2 after the first and 2/2 after the
        // second.
        playerActionsLeft--;

        if(Mode == GameMode.Versus)
        {
            if (playerActionsLeft <= 0)
            {
                EndTurn();
            }

            ActionsLeft.text = "Actions " + playerActionsLeft + "/2";
        }
        else if(Mode == GameMode.Encounter)
        {
            // In Encounter a single action does nothing here until DungeonMaster reports every
            // action taken; then attacks resolve.
            if(DungeonMaster.instance.AllActionsTaken())
            {
                HandleAttacks();
            }
        }
    }

    public static void EndTurn()
    {
        Debug.Log("Ending turn!");
        currentPlayerIndex++;
        playerActionsLeft = actionCount;

        Debug.Log($"{cubeTurnsLeft}:{cubeTurns}");
        // The cube-turn budget is refilled for every new turn.
        cubeTurnsLeft = cubeTurns;
        CubeTurnCounter.instance.SetCurrentCount(cubeTurnsLeft);

        if (currentPlayerIndex >= players.Count)
        {
            currentPlayerIndex = 0;
        }

        // With two players and player 2 starting, ending player 2's turn wraps the index to 0 with
        // no new round; ending player 1's brings it back to 1, which counts a round.
        if (currentPlayerIndex == startingPlayer)
        {
            NextRound();
        }

        PlayerName.text = "Player " + (currentPlayerIndex + 1);
        PlayerName.color = players[currentPlayerIndex].color;
        ActionsLeft.color = players[currentPlayerIndex].color;

        DisplayTurnNotification();
    }

    public static void SurvivalModeTick()
    {
        // The faces are found once and cached until Start clears them.
        if (sides == null)
        {
            sides = FindObjectsOfType<Side>();
        }

        for (int i = 0; i < sides.Length; i++)
        {
            // Every face is rescanned so tile lists and each unit's face are current before NPCs
            // act.
            sides[i].tiles = sides[i].GetSide();
        }

        if (NPCs != null && NPCs.Count > 0)
        {
            for (int i = 0; i < NPCs.Count; i++)
            {
                // Each NPC is told whether the game is still running.
                NPCs[i].NpcTick(!gameOver);
            }
        }
        // The survival timeline advances only while play continues and a SurvivalManager exists.
        if (!gameOver && SurvivalManager.manager != null) SurvivalManager.manager.Tick();

        // Marks the NPC phase until NpcTurnEnd resets it; the notification shows only when NPCs
        // exist.
        currentPlayerIndex = 1;

        if (NPCs.Count > 0)
        {
            DisplayTurnNotification();
        }

        manager.StartCoroutine(manager.NpcTurnEnd());
    }

    public void _HandleAttacks()
    {
        // Goes through Selector.ReturnSelection with HandleAttacks as the callback.
        Selector.instance.ReturnSelection(HandleAttacks);
    }

    /// <summary>
    /// Set when a round's attacks begin and cleared in NpcTurnEnd, so repeated calls in the same
    /// round return at once.
    /// </summary>
    static bool attacksHandled = false;

    public static void HandleAttacks()
    {
        if (attacksHandled)
        {
            return;
        }

        if (sides == null)
        {
            sides = FindObjectsOfType<Side>();
        }
        for (int i = 0; i < sides.Length; i++)
        {
            sides[i].tiles = sides[i].GetSide();
        }

        attacksHandled = true;
        // The round's hits turn the cube, so the player's input waits until NpcTurnEnd.
        currentPlayerIndex = 1;

        // NPC attacks are handled before the party's.
        for (int i = 0; i < NPCs.Count; i++)
        {
            NPCs[i].HandleAttack();
        }

        for (int i = 0; i < DungeonMaster.instance.party.Count; i++)
        {
            DungeonMaster.instance.party[i].HandleAttack();
        }

        // Removing before adding keeps a single SurvivalModeTick listener even though this runs
        // every round.
        ActionSequencer.instance.queueFinished.RemoveListener(SurvivalModeTick);
        ActionSequencer.instance.queueFinished.AddListener(SurvivalModeTick);
        ActionSequencer.instance.PlayQueuedActions();
    }

    IEnumerator NpcTurnEnd()
    {
        // After a one-second pause the player phase resumes and HandleAttacks is allowed again.
        yield return new WaitForSeconds(1f);
        currentPlayerIndex = 0;
        attacksHandled = false;
        DungeonMaster.instance.StartPlayerTurn();
    }

    public static void NextRound()
    {
        currentRound++;
        TurnCount.text = currentRound.ToString();
    }

    public static void DisplayTurnNotification()
    {
        // Nothing shows once the game is over; modes other than Versus and Encounter reuse
        // whatever text is already set.
        if (!gameOver)
        {
            if (Mode == GameMode.Versus)
            {
                NextTurnText.color = players[currentPlayerIndex].color;
                NextTurnText.text = "Player " + (currentPlayerIndex + 1) + "'s Turn";
            }
            else if (Mode == GameMode.Encounter)
            {
                NextTurnText.color = Color.white;
                NextTurnText.text = "NPCs Moving";
            }

            // Fades in over 0.2 seconds, holds half a second, fades out over one second, then
            // hides the background.
            NextTurnBackground.gameObject.SetActive(true);
            NextTurnBackground.DOFade(0.75f, 0.2f);
            NextTurnText.DOFade(1, 0.2f).OnComplete(() =>
            {
                NextTurnBackground.DOFade(0f, 1f).SetDelay(0.5f);
                NextTurnText.DOFade(0f, 1f).SetDelay(0.5f).OnComplete(() =>
                {
                    NextTurnBackground.gameObject.SetActive(false);
                });
            });
        }
    }

    public static void TurnCube()
    {
        // Only Encounter spends cube turns.
        if(Mode == GameMode.Encounter)
        {
            cubeTurnsLeft--;
            CubeTurnCounter.instance.SetCurrentCount(cubeTurnsLeft);
        }
    }

    public static void DisplayWinNotification(int winningTeamIndex)
    {
        // Killing pending tweens stops an earlier fade-out from hiding the win message.
        NextTurnText.DOKill();
        NextTurnBackground.DOKill();

        NextTurnText.color = players[winningTeamIndex].color;
        NextTurnText.text = "Player " + (winningTeamIndex + 1) + " Wins!";
        NextTurnBackground.gameObject.SetActive(true);
        NextTurnBackground.DOFade(0.75f, 0.2f);
        NextTurnText.DOFade(1, 0.2f);
    }

    public static void GameOver(int defeatedTeam)
    {
        gameOver = true;

        // Team 0 losing names player index 1 the winner; any other value names index 0.
        if(defeatedTeam == 0)
        {
            DisplayWinNotification(1);
        }
        else
        {
            DisplayWinNotification(0);
        }
    }

    /// <summary>
    /// The two UI groups mirror each other: one fully shown and clickable, the other hidden and
    /// inert.
    /// </summary>
    public void SwitchToDungeon()
    {
        dungeon_ui.alpha = 1;
        dungeon_ui.blocksRaycasts = true;
        dungeon_ui.interactable = true;

        encounter_ui.alpha = 0;
        encounter_ui.blocksRaycasts = false;
        encounter_ui.interactable = false;
    }

    public void SwitchToEncounter()
    {
        encounter_ui.alpha = 1;
        encounter_ui.blocksRaycasts = true;
        encounter_ui.interactable = true;

        dungeon_ui.alpha = 0;
        dungeon_ui.blocksRaycasts = false;
        dungeon_ui.interactable = false;
    }

    /// <summary>
    /// Leaves the dungeon UI as it is.
    /// </summary>
    public void ToggleEncounterUI(bool show)
    {
        encounter_ui.alpha = show ? 1 : 0;
        encounter_ui.blocksRaycasts = show;
        encounter_ui.interactable = show;
    }
}
