/*
 * Runs survival mode: a timeline of upcoming events, the scrolling strip of icons that shows it,
 * and spawning enemies, potions, coins and bosses on open cube tiles. Start seeds the timeline
 * with two empty slots and an enemy spawn; each Tick runs and drops the head event, rolls a new
 * one onto the tail and slides the strip one slot left. Enemies come from a library filtered by
 * floor and a rarity roll, land on a free tile, are scaled to the dungeon level and join
 * TurnManager's NPC list. FloorComplete fades in a panel that NextFloor hides before descending.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine.SceneManagement;
using System;

public class SurvivalManager : MonoBehaviour
{
    [Header("Enemy Prefabs")]
    public GameObject knightEnemy;
    public GameObject mageEnemy;
    public GameObject rogueEnemy;
    public GameObject archerEnemy;

    public GameObject boss_ogre;

    [Header("Item Prefabs")]
    public GameObject potionItem;
    public GameObject coinsPrefab;

    List<GameObject> enemyPool = new List<GameObject>();
    List<GameObject> itemPool = new List<GameObject>();


    /// <summary>
    /// The event a timeline slot triggers when it reaches the head; None passes the turn with
    /// nothing spawned.
    /// </summary>
    public enum TickEvent
    {
        SpawnItem,
        SpawnEnemy,
        None
    }

    public Sprite itemIcon;
    public Sprite enemyIcon;
    /// <summary>
    /// Read from the first strip slot's image at Start and used to reset slots that hold no event.
    /// </summary>
    static Sprite defaultIcon;

    public Transform tickParent;
    static Text TurnText;
    /// <summary>
    /// Mirrors tickParent's children in sibling order; the last entry receives each new event's
    /// icon, and SetAnchoredPos rebuilds the array after every shift.
    /// </summary>
    public static RectTransform[] ticks;

    /// <summary>
    /// Static state survives scene reloads, which is why Start resets the timeline, turn count and kills.
    /// </summary>
    public static int turnCount = 0;
    public static List<TickEvent> timeline = new List<TickEvent>();

    public static int kills;

    public static SurvivalManager manager;
    public Transform[] centerTiles;
    [Header("Enemy Spawn Settings")]
    public bool debugMode;
    public GameObject[] debugSpawns;

    /// <summary>
    /// Enemies that can be drawn; Start numbers each entry so spawned units can record which one
    /// they came from.
    /// </summary>
    public SpawnableEnemy[] spawnLibrary;

    [Serializable]
    public class SpawnableEnemy
    {
        public GameObject enemyPrefab;
        /// <summary>
        /// An entry is eligible once the dungeon level reaches this value; a negative value keeps
        /// it out on every floor.
        /// </summary>
        public int minimumFloor;
        /// <summary>
        /// Compared with a roll from 1 to the highest eligible rarity; the entry stays only when
        /// the roll is at least this value, so higher numbers spawn less often: with a maximum of
        /// 3, rarity 3 survives one roll in three and rarity 1 every roll.
        /// </summary>
        public int rarity;

        [HideInInspector] public int index;
    }

    public CanvasGroup completeGroup;

    void Start()
    {
        // A new list replaces the static one so no events carry over from an earlier load of the
        // scene.
        timeline = new List<TickEvent>();

        for (int i = 0; i < 2; i++)
        {
            timeline.Add(TickEvent.None);
        }

        // The two empty slots come first, so the timeline's first enemy spawn happens on the third
        // Tick.
        timeline.Add(TickEvent.SpawnEnemy);

        // Uses the first Text found under the strip's parent and shows turn 1 before any Tick.
        TurnText = tickParent.parent.GetComponentInChildren<Text>();
        TurnText.text = "1";
        turnCount = 1;
        kills = 0;

        ticks = new RectTransform[tickParent.childCount];
        for (int i = 0; i < tickParent.childCount; i++)
        {
            ticks[i] = tickParent.GetChild(i).GetComponent<RectTransform>();
        }

        // Reads the first slot, so tickParent needs at least one child.
        defaultIcon = ticks[0].GetComponent<Image>().sprite;

        for (int i = 0; i < spawnLibrary.Length; i++)
        {
            spawnLibrary[i].index = i;
        }

        // manager is published only after the timeline and strip are ready.
        manager = this;
    }

    void ProcessEvent(TickEvent tickEvent)
    {
        if(tickEvent == TickEvent.SpawnEnemy)
        {
            SpawnEnemyFromPool();
        }
        else if(tickEvent == TickEvent.SpawnItem)
        {
            Debug.Log("Spawn new Item!");
            ItemSpawn();
        }
    }

    public static void Restart()
    {
        // The single load replaces the open scenes, then Base is added alongside Survival.
        SceneManager.LoadScene("Survival");
        SceneManager.LoadScene("Base", LoadSceneMode.Additive);
    }

    public void FloorComplete()
    {
        // The panel blocks raycasts and accepts input only once its fade-in has finished.
        completeGroup.DOFade(1, 0.2f).OnComplete(() => 
        {
            completeGroup.blocksRaycasts = true;
            completeGroup.interactable = true;
        });
    }

    public void NextFloor()
    {
        // The panel is hidden at once, with no tween, before DungeonMaster descends.
        completeGroup.alpha = 0;
        completeGroup.blocksRaycasts = false;
        completeGroup.interactable = false;
        DungeonMaster.instance.Descend();
    }

    public void Tick()
    {
        // The head event runs before it is removed and one event is appended, so the timeline
        // length stays constant.
        ProcessEvent(timeline[0]);

        timeline.RemoveAt(0);
        turnCount++;
        TurnText.text = turnCount.ToString();

        int roll = UnityEngine.Random.Range(0, 100);
        // turnCount is raised before this bonus of 0 to turnCount minus 1 is added, so later turns
        // push more rolls past the thresholds: at turn 31 a base roll of 65 plus a bonus of 20
        // gives 85, an enemy spawn; 61 to 70 gives an item, anything lower nothing.
        roll += UnityEngine.Random.Range(0, turnCount);

        if (roll > 70)
        {
            timeline.Add(TickEvent.SpawnEnemy);
        }
        else if (roll > 60)
        {
            timeline.Add(TickEvent.SpawnItem);
        }
        else
        {
            timeline.Add(TickEvent.None);
        }

        // The strip's last slot takes the icon of the event just appended.
        NextUiTick(timeline[timeline.Count - 1]);
    }

    /// <summary>
    /// Slides every strip slot 45 units left over 0.33 seconds while resizing and fading slots by
    /// index, so the middle stands out: index 4 grows to 35, index 5 to 20, indices 2 and 3 to 15,
    /// and alpha runs from transparent at 0 up to opaque at 5. Indices with no matching branch keep
    /// their current size or alpha.
    /// </summary>
    public void NextUiTick(TickEvent tickType)
    {
        if(tickType == TickEvent.SpawnEnemy)
        {
            ticks[ticks.Length - 1].GetComponent<Image>().sprite = enemyIcon;
        }
        else if (tickType == TickEvent.SpawnItem)
        {
            ticks[ticks.Length - 1].GetComponent<Image>().sprite = itemIcon;
        }
        else
        {
            ticks[ticks.Length - 1].GetComponent<Image>().sprite = defaultIcon;
        }

        // Captured before any slot moves, so the first slot is later placed exactly where the last
        // slot started.
        Vector3 rightMost = ticks[ticks.Length - 1].anchoredPosition;

        for (int i = 0; i < ticks.Length; i++)
        {
            //Grow
            if (i == 3)
            {
                ticks[i].DOSizeDelta(new Vector2(15, 15), 0.33f);
            }
            else if (i == 4)
            {
                ticks[i].DOSizeDelta(new Vector2(35, 35), 0.33f);
            }
            else if (i == 5)
            {
                ticks[i].DOSizeDelta(new Vector2(20, 20), 0.33f);
            }
            else if (i == 2)
            {
                ticks[i].DOSizeDelta(new Vector2(15, 15), 0.33f);
            }

            //Fade
            if (i == 2 || i == 6)
            {
                ticks[i].GetComponent<Image>().DOFade(180f / 255f, 0.33f);
            }
            else if (i == 1 || i == 7)
            {
                ticks[i].GetComponent<Image>().DOFade(100f / 255f, 0.33f);
            }
            else if (i == 0)
            {
                ticks[i].GetComponent<Image>().DOFade(0, 0.33f);
            }
            else if (i == 5)
            {
                ticks[i].GetComponent<Image>().DOFade(1f, 0.33f);
            }

            //Move
            if (i == 0)
            {
                // The first slot, faded out, wraps to the right end once its move completes.
                int index = i;
                ticks[i].DOAnchorPosX(ticks[i].anchoredPosition.x - 45, 0.33f).OnComplete(() =>
                {
                    SurvivalManager.manager.StartCoroutine(SurvivalManager.manager.SetAnchoredPos(ticks[index], rightMost));
                });
            }
            else
            {
                ticks[i].DOAnchorPosX(ticks[i].anchoredPosition.x - 45, 0.33f);
            }
        }
    }

    /// <summary>
    /// Runs at the end of the frame: puts the wrapped slot at the right end, clears its icon, makes
    /// it the last sibling and rebuilds ticks from the new order, so the former first slot becomes
    /// the entry the next NextUiTick fills.
    /// </summary>
    public IEnumerator SetAnchoredPos(RectTransform rect, Vector3 targetPos)
    {
        yield return new WaitForEndOfFrame();

        rect.anchoredPosition = targetPos;
        rect.GetComponent<Image>().sprite = defaultIcon;
        ticks[0].SetAsLastSibling();

        for (int i = 0; i < tickParent.childCount; i++)
        {
            ticks[i] = tickParent.GetChild(i).GetComponent<RectTransform>();
        }
    }

    public void ItemSpawn()
    {
        Transform targetTile;

        // Chooses one open tile uniformly and places the potion half a unit above it along the
        // tile's up axis, tipped minus 90 degrees about the tile's local X axis.
        RubricTile[] openTiles = CubeManager.instance.GetOpenTiles(false);
        targetTile = openTiles[UnityEngine.Random.Range(0, openTiles.Length)].transform;

        Instantiate(potionItem, targetTile.position + (targetTile.up * 0.5f), targetTile.rotation * Quaternion.Euler(-90, 0, 0));
    }

    public void SpawnFloorEnemies()
    {
        if (debugMode)
        {
            for (int i = 0; i < debugSpawns.Length; i++)
            {
                Spawn(debugSpawns[i]);
            }
        }
        else
        {
            // Random.Range with int bounds excludes the upper bound, so this gives 2 to 6 enemies.
            int spawnCount = 2 + UnityEngine.Random.Range(0, 5);

            for (int i = 0; i < spawnCount; i++)
            {
                SpawnEnemyFromPool();
            }
        }
    }

    public void SpawnEnemyFromPool()
    {
        List<SpawnableEnemy> currentLevelSpawns = new List<SpawnableEnemy>();

        // Starting at 1 keeps the roll range at least 1 to 1 even when no eligible rarity is
        // higher.
        int maxRarity = 1;

        for (int i = 0; i < spawnLibrary.Length; i++)
        {
            if (spawnLibrary[i].minimumFloor > -1 && spawnLibrary[i].minimumFloor <= DungeonMaster.instance.currentLevel)
            {
                currentLevelSpawns.Add(spawnLibrary[i]);

                if (spawnLibrary[i].rarity > maxRarity)
                {
                    maxRarity = spawnLibrary[i].rarity;
                }
            }
        }

        //Determine rarity
        int roll = UnityEngine.Random.Range(1, maxRarity + 1);
        // Walking backwards lets RemoveAt run without skipping entries. Example: eligible rarities
        // 1, 2 and 5 give a roll from 1 to 5; a roll of 3 keeps the rarity 1 and 2 entries.
        for (int i = currentLevelSpawns.Count - 1; i >= 0; i--)
        {
            if (currentLevelSpawns[i].rarity > roll)
            {
                currentLevelSpawns.RemoveAt(i);
            }
        }

        //Determine enemies below that rarity
        SpawnableEnemy selectedEnemy = currentLevelSpawns[UnityEngine.Random.Range(0, currentLevelSpawns.Count)];

        // The chosen entry's library index is stored on the spawned Unit.
        Spawn(selectedEnemy.enemyPrefab).spawnLibraryIndex = selectedEnemy.index;
    }

    /// <summary>
    /// Without a target tile, picks random open tiles, redrawing up to 20 times while the tile is
    /// not Assignable; after the twentieth redraw the last pick is used as it is.
    /// </summary>
    public Unit Spawn(GameObject enemyPrefab, Transform targetTile = null)
    {
        if(targetTile == null)
        {
            RubricTile[] openTiles = CubeManager.instance.GetOpenTiles(false);
            targetTile = openTiles[UnityEngine.Random.Range(0, openTiles.Length)].transform;

            int tries = 0;

            while (!targetTile.GetComponent<RubricTile>().Assignable() && tries < 20)
            {
                targetTile = openTiles[UnityEngine.Random.Range(0, openTiles.Length)].transform;
                tries++;
            }
        }

        // The enemy stands 0.85 units above the tile along its up axis and takes the tile's
        // rotation.
        GameObject spawn = Instantiate(enemyPrefab, targetTile.position + (targetTile.up * 0.85f), targetTile.rotation);

        Unit enemyUnit = spawn.GetComponent<Unit>();
        enemyUnit.AssignTile(targetTile);
        enemyUnit.ScaleStatsToLevel(DungeonMaster.instance.currentLevel);

        // The tile records its occupant, and parenting with the world pose kept makes the unit
        // move with the tile.
        targetTile.GetComponent<RubricTile>().assignedUnit = spawn.GetComponent<Unit>();

        spawn.transform.SetParent(targetTile, true);

        // Joining TurnManager.NPCs puts the enemy into the NPC ticks and attack rounds.
        TurnManager.NPCs.Add(spawn.GetComponent<Unit>());

        return enemyUnit;
    }

    public void SpawnCoins(RubricTile tile, int count = 1)
    {
        // The pile is parented to the tile at its exact pose and given its coin count.
        Instantiate(coinsPrefab, tile.transform.position, tile.transform.rotation, tile.transform).GetComponent<CoinPile>().SetCoins(count);
    }

    public void BossSpawn(GameObject boss)
    {
        // The starting transform is replaced by a random open tile at once. Unlike Spawn, the boss
        // gets no tile assignment, level scaling or parent and is only added to the NPC list.
        Transform spawnTile = manager.transform;

        RubricTile[] openTiles = CubeManager.instance.GetOpenTiles(false);
        spawnTile = openTiles[UnityEngine.Random.Range(0, openTiles.Length)].transform;

        GameObject spawnBoss = Instantiate(boss, spawnTile.position + (spawnTile.up * 0.85f), spawnTile.rotation);
        TurnManager.NPCs.Add(spawnBoss.GetComponent<Unit>());
    }
}
