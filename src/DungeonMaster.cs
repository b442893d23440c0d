/*
 * Runs a game session that switches between a campfire menu and combat floors on a cube board.
 * Awake takes the floor and level from SaveLoadSystem.currentSave if a save is present. It then
 * waits for the DungeonMenu, Survival and Inventory scenes and for MenuCube before fading in and
 * starting at an encounter or at the campfire. While currentSave is non-null, encounter setup
 * loads the saved party and enemies instead of rolling new ones, and it clears currentSave shortly
 * afterwards. Mode changes chain CubeManager and MenuCube slide callbacks so that each step starts
 * only when the previous animation has finished.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Manager;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using DG.Tweening;

public class DungeonMaster : MonoBehaviour {

    /// <summary>
    /// Player units that turn, encounter and unbind logic iterate over. Entries that have become
    /// null are pruned only in AllActionsTaken, so the other loops assume none are null.
    /// </summary>
    public List<Unit> party = new List<Unit>();
    [HideInInspector]
    public int currentLevel;
    [HideInInspector]
    public int currentTier;
    [HideInInspector]
    public int partyGold;
    public PartyInventory inventory;
    public enum FloorType {Encounter, Campfire};
    /// <summary>
    /// Set in Awake, so the most recently awakened DungeonMaster is the one that static callers
    /// reach.
    /// </summary>
    public static DungeonMaster instance;
    public GameObject partyPawn;
    public GameObject goldPilePrefab;
    public Text floorDisplay;
    /// <summary>
    /// These static camera anchors are only read in this class, by SwitchToEncounter and
    /// SwitchToCampfire.
    /// </summary>
    public static Transform encounterAnchor;
    public static Transform menuAnchor;
    public FloorType floor;

    void Awake()
    {
        instance = this;
        // With no save, currentLevel stays 0, so the first EncounterStartProcess raises it to 1.
        if (SaveLoadSystem.currentSave != null)
        {
            currentLevel = SaveLoadSystem.currentSave.currentFloor;
            floor = SaveLoadSystem.currentSave.floor;
        }
        else
        {
            floor = FloorType.Campfire;
        }
        StartCoroutine(WaitForAllModules());
    }
    private IEnumerator WaitForAllModules()
    {
        yield return null;
        bool allScenesLoaded = false;
        float startTime = Time.time;
        // Ends once all three scenes report loaded or after 10 seconds of game time. On timeout it
        // carries on regardless.
        while (!allScenesLoaded && Time.time - startTime < 10f)
        {
            allScenesLoaded = true;

            // Check if scenes are loaded
            if (!SceneManager.GetSceneByName("DungeonMenu").isLoaded) allScenesLoaded = false;
            if (!SceneManager.GetSceneByName("Survival").isLoaded) allScenesLoaded = false;
            if (!SceneManager.GetSceneByName("Inventory").isLoaded) allScenesLoaded = false;

            yield return null;
        }
        // This wait has no timeout and resumes only once MenuCube.instance is set.
        while (MenuCube.instance == null)
        {
            yield return null;
        }
        FadeIn.ManualFadeIn(() => { });
        // The branch uses the saved floor. Without a save it always starts at the campfire.
        if (SaveLoadSystem.currentSave != null && SaveLoadSystem.currentSave.floor == FloorType.Encounter)
        {
            StartAtEncounter();
        }
        else
        {
            StartAtCampfire();
        }
    }
    /// <summary>
    /// Snaps the board in and the menu out with zero-length slides, then starts the encounter while
    /// currentSave is still set, so the saved units are loaded.
    /// </summary>
    private void StartAtEncounter()
    {
        CubeManager.instance.SlideIn(null, 0f);
        MenuCube.instance.SlideOut(null, 0f);
        StartEncounter();
    }
    private void StartAtCampfire()
    {
        CubeManager.instance.SlideOut(null, 0f);
        MenuCube.instance.SlideIn(null, 0f);
        SwitchToCampfire(true);
        FindObjectOfType<PartyManager>().RecruitParty();
        // Clears the save at once because the campfire path restores nothing further. The next
        // encounter therefore raises the level and spawns fresh units.
        SaveLoadSystem.currentSave = null;
    }
    public void StartEncounter()
    {
        StartCoroutine(EncounterStartProcess());
    }
    private IEnumerator EncounterStartProcess()
    {
        // A loaded save already holds the correct floor, so the level is raised only for a fresh
        // encounter. For example, a new game goes from 0 to 1.
        if (SaveLoadSystem.currentSave == null)
        {
            currentLevel++;
        }
        floorDisplay.text = "Floor " + currentLevel;
        yield return new WaitForSeconds(0.5f);
        // Units are moved off the board before SetupCube rebuilds it, and the spawn waits a
        // further half second after the rebuild.
        UnbindPlayerUnits();
        CubeManager.instance.SetupCube();
        yield return new WaitForSeconds(0.5f);
        CreateNewEncounter();
    }

    public void Descend()
    {
        Debug.Log(StackTraceUtility.ExtractStackTrace());
        // When in an encounter on every third level (3, 6, 9…), descending goes to the campfire
        // instead. For example, at level 3 SwitchToCampfire runs, and the later SwitchToEncounter
        // reaches EncounterStartProcess, which raises the level to 4.
        if (currentLevel % 3 == 0 && this.floor == DungeonMaster.FloorType.Encounter) { SwitchToCampfire(); return; }
        currentLevel++;
        floorDisplay.text = "Floor " + currentLevel;
        // This is paired with CameraMovement.ResumeControl, which DelayedCameraRelease calls after
        // CreateNewEncounter has populated the floor.
        CameraMovement.instance.HijackMovement(false);
        // The nested callbacks run in order: the board slides out over 0.75 s, units are unbound
        // and the cube is rebuilt, the board slides back in over 0.75 s, and only then is the
        // floor populated.
        CubeManager.instance.SlideOut(() => {
            UnbindPlayerUnits();
            CubeManager.instance.SetupCube();
            CubeManager.instance.SlideIn(() =>
            {
                CreateNewEncounter();
            }, .75f);
        }, .75f);
    }

    public void CreateNewEncounter()
    {
        // A party is created only when the list is empty. It is loaded from the save if one
        // exists, otherwise it is spawned from the party slots.
        if (party == null || party.Count == 0)
        {
            if (SaveLoadSystem.currentSave != null)
            {
                LoadParty();
            }
            else
            {
                SpawnParty();
            }
        }
        // Only fresh floors reset action flags, glow and start tiles. Loaded units have already
        // received these from LoadParty.
        if (SaveLoadSystem.currentSave == null)
        {
            foreach (Unit player in party)
            {
                player.takenAction = false;
                player.SetEmission(1f);
                player.FindStartPosition();
            }
        }
        // Falls back to a scene search when TurnManager has not yet set its static instance.
        if (TurnManager.instance == null)
        {
            FindObjectOfType<TurnManager>().ClearNPCs();
        }
        else
        {
            TurnManager.instance.ClearNPCs();
        }
        if (SaveLoadSystem.currentSave != null)
        {
            LoadNPCs();
        }
        else
        {
            SpawnNewNPCs();
        }
        // Runs after both party and NPCs exist so that it sees every unit on the floor.
        CombatConnections.instance.CollectUnits();
        // This coroutine also clears currentSave after 0.6 s, so only the first encounter after
        // loading uses saved data.
        StartCoroutine(DelayedCameraRelease());

        ShowTutorialIfFirstTime();
    }

    private void ShowTutorialIfFirstTime()
    {
        // A missing key returns -1. Storing 1 afterwards means the combat tutorial opens only once
        // per PlayerPrefs store.
        if (PlayerPrefs.GetInt("TutorialShown", -1) < 0)
        {
            TutorialUI.instance.ToggleCombatTutorial(true);
            PlayerPrefs.SetInt("TutorialShown", 1);
        }
    }

    private void ShowDungeonTutorialIfFirstTime()
    {
        // Uses its own key, and is reached only from the animated campfire switch when
        // currentLevel is above 1.
        if (PlayerPrefs.GetInt("DowntimeTutorialShown", -1) < 0)
        {
            TutorialUI.instance.ToggleDowntimeTutorial(true);
            PlayerPrefs.SetInt("DowntimeTutorialShown", 1);
        }
    }

    public void LoadDungeon()
    {
        TurnManager.instance.SwitchToDungeon();
        StartNewDungeon();
    }
    public void StartNewDungeon()
    {
        StartCoroutine(DungeonStartProcess());
    }
    private IEnumerator DungeonStartProcess()
    {
        yield return new WaitForSeconds(0.5f);
        // Picks a random start tile and re-rolls up to 20 times while it is not Assignable. If
        // every try fails, the last pick is used anyway.
        Transform spawnTile = CubeManager.instance.startTiles[Random.Range(0, CubeManager.instance.startTiles.Count)].transform;
        for (int i = 0; !spawnTile.GetComponent<RubricTile>().Assignable() && i < 20; i++)
        {
            spawnTile = CubeManager.instance.startTiles[Random.Range(0, CubeManager.instance.startTiles.Count)].transform;
        }
        GameObject pawn = Instantiate(partyPawn, spawnTile.position, spawnTile.rotation);
        pawn.GetComponent<Dungeon_Pawn>().FindStartPosition();
        // Random.Range(0, 9) on ints yields 0 to 8. That gives 8 Camp, 7 Shop, 6 Smith, 4–5
        // Encounter and 0–3 None, so Encounter is 2/9 and None is 4/9.
        RubricTile[] tiles = CubeManager.instance.GetOpenTiles(true);
        for (int i = 0; i < tiles.Length; i++)
        {
            RubricTile.DungeonTileType type;
            int roll = Random.Range(0, 9);
            if(roll == 8)
            {
                type = RubricTile.DungeonTileType.Camp;
            }else if(roll == 7)
            {
                type = RubricTile.DungeonTileType.Shop;
            }
            else if(roll == 6)
            {
                type = RubricTile.DungeonTileType.Smith;
            }
            else if(roll == 5 || roll == 4)
            {
                type = RubricTile.DungeonTileType.Encounter;
            }
            else
            {
                type = RubricTile.DungeonTileType.None;
            }
            tiles[i].SetDungeonTileType(type);
        }
    }

    private IEnumerator DelayedCameraRelease()
    {
        yield return new WaitForSeconds(0.6f);
        CameraMovement.instance.ResumeControl();
        SaveLoadSystem.currentSave = null;
    }

    /// <summary>
    /// Repeats the fresh-floor setup of EncounterStartProcess and CreateNewEncounter without a
    /// level change, and always spawns new NPCs regardless of any save.
    /// </summary>
    private IEnumerator _Descend()
    {
        UnbindPlayerUnits();
        CubeManager.instance.SetupCube();
        yield return new WaitForSeconds(0.5f);
        if(party == null || party.Count == 0)
        {
            SpawnParty();
        }
        yield return null;
        foreach (Unit player in party)
        {
            player.takenAction = false;
            player.SetEmission(1f);
            player.FindStartPosition();
        }
        if(TurnManager.instance == null)
        {
            FindObjectOfType<TurnManager>().ClearNPCs();
        }else
        {
            TurnManager.instance.ClearNPCs();
        }
        SpawnNewNPCs();
        CombatConnections.instance.CollectUnits();
    }

    private void ReturnToCamp()
    {
        SceneManager.LoadScene("DungeonMenu"); 
    }

    public void SpawnParty()
    {
        // Stops at the first empty slot, so units in slots after a gap are never spawned. The
        // instances are not added to party here.
        for (int i = 0; i < PartyManager.UnitSlots.Length; i++)
        {
            if (PartyManager.UnitSlots[i] == null)
            {
                break;
            }
            Transform spawnTile = CubeManager.instance.startTiles[Random.Range(0, CubeManager.instance.startTiles.Count)].transform;
            for (int t = 0; !spawnTile.GetComponent<RubricTile>().Assignable() && t < 20; t++)
            {
                spawnTile = CubeManager.instance.startTiles[Random.Range(0, CubeManager.instance.startTiles.Count)].transform;
            }
            Instantiate(PartyManager.UnitSlots[i], spawnTile.position, spawnTile.rotation);
        }
    }

    public void LoadParty()
    {
        SaveLoadSystem.SaveData save = SaveLoadSystem.currentSave;
        // Each saved unit is recruited by type and gets its action state back, with glow 0.5 if it
        // has acted and 1 otherwise. The unit's inventory is set and UpdateMaxHealth runs before
        // the saved current health is written and the bar redrawn.
        for (int i = 0; i < save.playerUnits.Length; i++)
        {
            Unit loadUnit = PartyManager.instance.RecruitUnit(save.playerUnits[i].unitType).GetComponent<Unit>();
            loadUnit.takenAction = save.playerUnits[i].takenAction;
            loadUnit.SetEmission(loadUnit.takenAction ? .5f : 1f);
            loadUnit.SpawnHealthBar();
            loadUnit.inventory = save.playerUnits[i].inventory;
            loadUnit.UpdateMaxHealth(false);
            loadUnit.healthBar.initialized = true;
            loadUnit.healthBar.currentHealth = save.playerUnits[i].currentHealth;
            loadUnit.healthBar.UpdateHealthBar();
            // The mask has only the Tile layer's bit. A 0.1-radius sphere at the saved position
            // finds the tile, and the first hit is used. With no hit the unit keeps its recruited
            // position.
            LayerMask mask = 1 << LayerMask.NameToLayer("Tile");
            Collider[] tiles = Physics.OverlapSphere(save.playerUnits[i].assignedTilePosition.GetVector(), .1f, mask);
            if (tiles.Length > 0)
            { 
                loadUnit.FindStartPosition(tiles[0].transform); 
            }
            else
            { 
                Debug.Log("No tile found!");
            }
        }
    }

    private void LoadNPCs()
    {
        SaveLoadSystem.SaveData save = SaveLoadSystem.currentSave;
        for (int i = 0; i < save.enemyUnits.Length; i++)
        {
            // SurvivalManager.manager is looked up lazily and stored for the remaining iterations.
            if(SurvivalManager.manager == null) { SurvivalManager.manager = FindObjectOfType<SurvivalManager>(); }
            // spawnIndex selects the prefab from spawnLibrary and is copied back onto the spawned
            // unit.
            GameObject enemyToSpawn = SurvivalManager.manager.spawnLibrary[save.enemyUnits[i].spawnIndex].enemyPrefab;
            Transform tile = null;
            LayerMask mask = 1 << LayerMask.NameToLayer("Tile");
            Collider[] tiles = Physics.OverlapSphere(save.enemyUnits[i].assignedTilePosition.GetVector(), .1f, mask);
            if(tiles.Length > 0)
            {
                tile = tiles[0].transform;
            }
            // tile is null when no Tile collider was found at the saved position, and it is passed
            // to Spawn as is.
            Unit loadUnit = SurvivalManager.manager.Spawn(enemyToSpawn, tile);
            loadUnit.spawnLibraryIndex = save.enemyUnits[i].spawnIndex;
            loadUnit.takenAction = save.enemyUnits[i].takenAction;
            loadUnit.SetEmission(loadUnit.takenAction ? .5f : 1f);
            loadUnit.LazyStarterKit();
            // Stats are scaled to the saved floor before the health bar is built and the saved
            // current health applied.
            loadUnit.ScaleStatsToLevel(save.currentFloor);
            loadUnit.SpawnHealthBar();
            loadUnit.UpdateMaxHealth(false);
            loadUnit.healthBar.initialized = true;
            loadUnit.healthBar.currentHealth = save.enemyUnits[i].currentHealth;
            loadUnit.healthBar.UpdateHealthBar();
        }
    }

    private void SpawnNewNPCs()
    {
        if (SurvivalManager.manager == null)
        {
            FindObjectOfType<SurvivalManager>().SpawnFloorEnemies();
        }
        else
        {
            SurvivalManager.manager.SpawnFloorEnemies();
        }
    }

    private void UnbindPlayerUnits()
    {
        foreach (Unit player in party)
        {
            player.transform.SetParent(null);
            // Detaches each unit from its parent and parks it 100 units above the origin while the
            // cube is rebuilt.
            player.transform.position = Vector3.up * 100;
        }
    }

    public void AddGold(CoinPile coins)
    {
        // PartyInventory holds the gold, and partyGold only mirrors its value.
        PartyInventory.instance.Gold += coins.coinCount;
        partyGold = PartyInventory.instance.Gold;
    }
    public GameObject SpawnGold(Transform tile, int value = -1)
    {
        // A negative value means a random amount from currentLevel*3 up to currentLevel*5 - 1,
        // because the int upper bound is exclusive. At level 4 this is 12–19, and at level 0 it is
        // 0.
        if(value < 0) { value = Random.Range(currentLevel * 3, currentLevel * 5); }
        GameObject coin = Instantiate(goldPilePrefab, tile);
        coin.transform.localPosition = Vector3.up * 0.266f;
        coin.transform.localRotation = Quaternion.identity;
        coin.GetComponent<CoinPile>().SetCoins(value);
        // Registers the pile on the tile so the tile can reach its coins.
        tile.GetComponent<RubricTile>().coins = coin.GetComponent<CoinPile>();
        return coin;
    }

    /// <summary>
    /// Loops backwards so that RemoveAt does not skip an entry. The result is true only if every
    /// remaining unit has acted and no cube turns remain, and an empty party with zero cube turns
    /// also gives true.
    /// </summary>
    public bool AllActionsTaken()
    {
        bool actionsTaken = true;
        for (int i = party.Count - 1; i >= 0; i--)
        {
            if(party[i] == null)
            {
                party.RemoveAt(i); continue;
            }
            if (!party[i].takenAction)
            {
                actionsTaken = false;
            }
        }
        if(TurnManager.cubeTurnsLeft > 0)
        {
            actionsTaken = false;
        }
        return actionsTaken;
    }

    public void StartPlayerTurn()
    {
        // Refills cube turns and the counter, then runs each armor trait's OnTurnBegin before
        // clearing that unit's action flag.
        TurnManager.cubeTurnsLeft = TurnManager.cubeTurns;
        CubeTurnCounter.instance.SetCurrentCount(TurnManager.cubeTurnsLeft);
        for (int i = 0; i < party.Count; i++)
        {
            if (party[i].inventory != null && party[i].inventory.armor != null && party[i].inventory.armor.traits != null)
            {
                for(int j = 0; j < party[i].inventory.armor.traits.Length; j++)
                {
                    // Units without an inventory, armor or trait array skip this trait step.
                    party[i].inventory.armor.traits[j].OnTurnBegin(party[i]);
                }
            }
            party[i].takenAction = false;
            party[i].SetEmission(1f);
        }
    }

    private void CampfireToEncounter()
    {

    }
    private void EncounterToCampfire()
    {

    }

    /// <summary>
    /// Sets both the instance and the static mode field before loading the dungeon.
    /// </summary>
    public void SwitchToDungeon()
    {
        TurnManager.instance.mode = TurnManager.GameMode.Dungeon;
        TurnManager.Mode = TurnManager.GameMode.Dungeon;
        LoadDungeon();
    }
    public void SwitchToEncounter()
    {
        // The menu UI is hidden and the floor and mode are set before the slides run.
        // StartEncounter runs only after the menu has slid out and the board slid in.
        MenuCube.instance.ToggleMenuUI(false);
        floor = FloorType.Encounter;
        TurnManager.instance.mode = TurnManager.GameMode.Encounter;
        TurnManager.Mode = TurnManager.GameMode.Encounter;
        MenuCube.instance.SlideOut(() =>
        {
            CubeManager.instance.SlideIn(() =>
            {
                StartEncounter();
                TurnManager.instance.ToggleEncounterUI(true);
                CameraMovement.instance.anchor = encounterAnchor;
            }, .75f);
        }, .75f);
    }
    public void SwitchToCampfire(bool skipAnimation = false)
    {
        TurnManager.instance.ToggleEncounterUI(false);
        floor = FloorType.Campfire;
        // Used at startup by StartAtCampfire. It only switches the UI and camera anchor, without
        // slides, unit moves or the tutorial.
        if (skipAnimation)
        {
            MenuCube.instance.ToggleMenuUI(true);
            CameraMovement.instance.anchor = menuAnchor;
        }
        else
        {
            CubeManager.instance.SlideOut(() =>
            {
                MenuCube.instance.SlideIn(() =>
                {
                    MenuCube.instance.ToggleMenuUI(true);
                    CameraMovement.instance.anchor = menuAnchor;
                    PartyManager.instance.MoveUnitsToCampfire();
                    // Shows the downtime tutorial only on returns after the first floor.
                    if (currentLevel > 1) { ShowDungeonTutorialIfFirstTime(); }
                }, .75f);
            }, .75f);
        }
    }
}
