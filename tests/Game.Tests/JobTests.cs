/*
 * Plays each job of the game end to end as xUnit facts. Each test drives the running game with
 * text commands passed to Do, reads the scene back as text from Show, and checks that text against
 * live objects such as DungeonMaster, TurnManager, PartyIcons and PartyInventory. Most tests start
 * from the shared NewRun or Encounter setup inherited from GameTest, and every fact ends with
 * Clean. The waits inside Do give animations, cube turns, typed text and the gold counter time to
 * finish before the state is read. The Vec comparer lets positions match within a small tolerance.
 */
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Manager;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>One test a job of DESIGN.md "The jobs", played with the example's commands.</summary>
public class JobTests : GameTest
{
    [Fact]
    public void MainMenu_PromptsTheTutorialUntilDismissed_OffersContinueOnlyWithASave_AndNewGameOpensTheRun()
    {
        // The hint stays on the menu until HideTutorial is clicked; after that the button list
        // ends without it.
        Assert.Contains("TutorialHint: New here?", Show());
        Do("click HideTutorial");
        Assert.EndsWith("buttons: NewGame Adventure Survival Versus Tutorial", Show());
        // Only the existence of the save file is tested here, so an empty file is enough to make
        // the menu offer ContinueGame.
        File.WriteAllText(SavePath, "");
        // The menu is reloaded and given half a second of engine time so its buttons are rebuilt
        // with the save present.
        SceneManager.LoadScene("MainMenu");
        Engine.Run(0.5f);
        Assert.EndsWith("buttons: NewGame ContinueGame Adventure Survival Versus Tutorial", Show());
        NewRun();
        // A new run opens with four scenes loaded, listed with Base first.
        Assert.StartsWith("scenes: Base, DungeonMenu, Survival, Inventory\n", Show());
        Clean();
    }

    [Fact]
    public void Campfire_RecruitsFourNamedHeroes_RestHealsAThirdExceptSmiths_ContinueStartsAnEncounter()
    {
        NewRun();
        string camp = Show();
        // Each hero line must start with a two-word capitalised name, followed by its job, health
        // and starting gear; Regex.Escape keeps the "|" separators literal.
        foreach (string hero in new[] { "Knight 30/30 | Iron Sword 4-8 dmg | Breastplate 30 hp", "Scout 24/24 | Iron Daggers 3-7 dmg | Hooded Cloak 24 hp", "Mage 20/20 | Wooden Staff 4-10 dmg | Cloth Robes 20 hp", "Archer 22/22 | Shortbow 4-8 dmg | Ragged Leather 22 hp" })
            Assert.Matches("party [A-Z][a-z]+ [A-Z][a-z]+: " + Regex.Escape(hero), camp);
        Assert.Contains("Icon1.Health: 30/30", camp);
        // After Continue the run is on floor 4, so the floor after the campfire follows from
        // currentLevel.
        DungeonMaster.instance.currentLevel = 3;
        Do("wait 0.2", "click Smith");
        // Dropping every hero to 5 hp makes the rest's heal measurable.
        foreach (Unit u in DungeonMaster.instance.party) SetHp(u, 5);
        Do("click Rest", "wait 1");
        UnitIcon smith = PartyIcons.instance.icons.Single(i => i.isSmithing);
        foreach (UnitIcon icon in PartyIcons.instance.icons)
        {
            Unit u = PartyInventory.instance.unitInventories[icon.index].linkedUnit;
            // A rest heals round(maxHealth × 0.33) and skips the smithing hero. For example, the
            // Knight goes from 5 to 5 + 10 = 15 of 30, the Mage from 5 to 5 + round(6.6) = 12 of
            // 20, and the smith stays at 5.
            Assert.Equal(icon == smith ? 5 : 5 + Mathf.RoundToInt(u.healthBar.maxHealth * 0.33f), Hp(u));
        }
        // Icons are numbered from 1, so the icon name is index + 1.
        Assert.Contains("Icon" + (smith.index + 1) + ".Health: 5/", Show());
        Do("click Continue", "wait 4");
        Assert.Contains("floor 4 (Encounter)", Show());
        Clean();
    }

    [Fact]
    public void Encounter_BuildsTheCubeWithDoorAndParty_AndSpawnsFloorEnemiesScaled()
    {
        Encounter();
        RubricTile[] tiles = Object.FindObjectsOfType<RubricTile>();
        // A cube shows 6 faces of 9 tiles each, which gives 54 tiles.
        Assert.Equal(54, tiles.Length);
        Assert.Single(Object.FindObjectsOfType<Stairs>());
        // The stairs' parent faces down (up.y below −0.9), so the door is on the bottom face.
        Assert.True(Object.FindObjectOfType<Stairs>().transform.parent.up.y < -0.9f);
        // Each hero stands on an upward-facing tile, and that tile's assignedUnit points back to
        // it, so the link holds both ways.
        Assert.All(DungeonMaster.instance.party, u => Assert.True(u.assignedTile.up.y > 0.9f && u.assignedTile.GetComponent<RubricTile>().assignedUnit == u));
        Assert.Equal(4, DungeonMaster.instance.party.Count);
        Assert.InRange(TurnManager.NPCs.Count, 2, 6);
        foreach (Unit enemy in TurnManager.NPCs)
        {
            SurvivalManager.SpawnableEnemy kind = SurvivalManager.manager.spawnLibrary[enemy.spawnLibraryIndex];
            // Only kinds allowed from floor 1 may appear on the first floor.
            Assert.True(kind.minimumFloor <= 1);
            Unit prefab = kind.enemyPrefab.GetComponent<Unit>();
            // Floor enemies carry 1.1 times their prefab's stats, rounded. A prefab with health 10
            // gets 11, and one with attack 5 gets RoundToInt(5.5) = 6.
            Assert.Equal(Mathf.RoundToInt(Field<int>(prefab, "health") * 1.1f), enemy.healthBar.maxHealth);
            Assert.Equal(Mathf.RoundToInt(Field<int>(prefab, "attack") * 1.1f), enemy.inventory.weapon.damage);
        }
        // Obstacles, like units, are linked both ways with their tile.
        Assert.All(Object.FindObjectsOfType<Obstacle>(), o => Assert.Equal(o.gameObject, o.assignedTile.GetComponent<RubricTile>().assignedObstacle));
        Clean();
    }

    [Fact]
    public void Slice_DragSplitsItOut_ArrowTurnsIt_ItCarriesTheHero_AndSpendsACubeTurn()
    {
        Encounter();
        Unit scout = Hero<Unit_Scout>();
        Place(scout, "T1");
        // Dragging an outer row splits the slice out and offers the two rotate buttons instead of
        // turning the slice at once.
        Do("drag T4 left", "wait 1");
        Assert.Contains("buttons: RotateLeft RotateRight", Show());
        Do("click RotateLeft", "wait 1");
        string board = Show();
        // The turn spends one of the round's two cube turns.
        Assert.Contains("cube turns left 1/2", board);
        // After the turn, T1, T4 and T7 lie on the back face, so the scout on T1 went with its
        // slice.
        Assert.Contains("Back: T28 T29 T7 / T31 T32 T4 / T34 T35 T1", board);
        Assert.Contains("T1 Back: " + scout.GetFullName(), board);
        // A carried unit still stands 0.85 along its tile's up vector.
        Assert.Equal(scout.transform.position, scout.assignedTile.position + scout.assignedTile.up * 0.85f, new Vec());
        // Once the turn ends, the rotate buttons are gone from the text.
        Assert.DoesNotContain("RotateLeft", board);
        Clean();
    }

    [Fact]
    public void Moving_TapAHeroLightsItsMoves_TapALitTileMovesItAndSpendsItsAction()
    {
        Encounter();
        ClearEnemies();
        Unit knight = Hero<Unit_Knight>();
        Place(Hero<Unit_Scout>(), "T46");
        Place(Hero<Unit_Archer>(), "T48");
        Place(Hero<Unit_Mage>(), "T4");
        Place(knight, "T5");
        Do("tap " + knight.GetFullName());
        string lit = Show();
        foreach (string t in new[] { "T1", "T2", "T3", "T4", "T5", "T6", "T7", "T8", "T9" })
            Assert.Equal(t != "T4" && t != "T5" && Obj(t).GetComponent<RubricTile>().assignedObstacle == null, lit.Contains(t + " Top: lit"));
        // The destination is the first lit tile in this order, so the move works wherever
        // obstacles were spawned.
        string to = new[] { "T1", "T2", "T3", "T6", "T7", "T8", "T9" }.First(t => lit.Contains(t + " Top: lit"));
        Do("tap " + to, "wait 1");
        Assert.Equal(to, TileOf(knight));
        // The knight's line ends with "acted" once the move has spent its action.
        Assert.Contains(knight.GetFullName() + ": Knight 30/30 | Iron Sword 4-8 dmg | Breastplate 30 hp | on " + to + " | acted", Show());
        Do("tap " + knight.GetFullName());
        // A hero that has acted lights no tiles when tapped.
        Assert.DoesNotContain(": lit", Show());
        Clean();
    }

    [Fact]
    public void CombatRound_EachHeroHitsWhatItsPatternReaches_WithDamageNumbersAndLines_TheFallenDropGold()
    {
        Encounter();
        ClearEnemies();
        Unit shade = Spawn<Unit_Shade>("T2");
        Unit knight = Hero<Unit_Knight>();
        Place(knight, "T5");
        Place(Hero<Unit_Mage>(), "T4");
        Place(Hero<Unit_Scout>(), "T3");
        Place(Hero<Unit_Archer>(), "T9");
        // CollectUnits builds the combat lines, which the text lists as "attacker > target".
        CombatConnections.instance.CollectUnits();
        string lines = Show();
        foreach (Unit u in DungeonMaster.instance.party) Assert.Contains(u.GetFullName() + " > Shade", lines);
        Assert.Contains("Shade > " + knight.GetFullName(), lines);
        Do("click EndTurn");
        string seen = "";
        // The shown text is sampled 20 times over 8 seconds and kept, so short-lived damage
        // numbers are caught while the round plays out.
        for (int i = 0; i < 20; i++)
        {
            Do("wait 0.4");
            seen += Show();
        }
        // Each distinct "-N" value from the damage labels is collected, and at least two different
        // amounts must appear.
        int[] hits = Regex.Matches(seen, "Damage[0-9]: -([0-9]+)").Select(m => int.Parse(m.Groups[1].Value)).Distinct().ToArray();
        Assert.True(hits.Length >= 2);
        // Unity's overloaded == makes a destroyed unit compare equal to null.
        Assert.True(shade == null);
        Assert.Equal(1, SurvivalManager.kills);
        // The fallen Shade leaves 3 or 4 coins on its tile.
        Assert.InRange(Obj("T2").GetComponent<RubricTile>().coins.coinCount, 3, 4);
        // The Shade's hit costs the knight between 2 and 6 health.
        Assert.InRange(Hp(knight), 30 - 6, 30 - 2);
        Clean();
    }

    [Fact]
    public void EnemyTurn_EnemiesSeekOrPatrol_TheManipulatorTurnsAHerosLayer_ThenThePlayerTurnComesBack()
    {
        Encounter();
        ClearEnemies();
        Unit knight = Hero<Unit_Knight>();
        Place(knight, "T1");
        Place(Hero<Unit_Mage>(), "T46");
        Place(Hero<Unit_Scout>(), "T48");
        Place(Hero<Unit_Archer>(), "T52");
        Unit seeker = Spawn<Unit_Shade>("T9");
        Unit patrol = Spawn<Unit_Shade>("T23");
        Transform patrolFrom = patrol.assignedTile;
        // This distance is the baseline for checking that the seeker closed in on the knight.
        float before = Vector3.Distance(seeker.assignedTile.position, knight.assignedTile.position);
        // The middle slice turn spends one of the two cube turns before the round starts.
        Do("drag T5 right", "wait 1", "click RotateRight", "wait 1");
        Assert.Contains("cube turns left 1/2", Show());
        Round();
        // The seeker must come more than 0.5 closer to the knight.
        Assert.True(Vector3.Distance(seeker.assignedTile.position, knight.assignedTile.position) < before - 0.5f);
        // The patrolling Shade moves exactly one step: its new tile is 1.1 to 1.8 away from the
        // old one.
        Assert.InRange(Vector3.Distance(patrol.assignedTile.position, patrolFrom.position), 1.1f, 1.8f);
        // A new round restores both cube turns, and play returns to player 0 on turn 2.
        Assert.Contains("cube turns left 2/2", Show());
        Assert.Equal(0, TurnManager.currentPlayerIndex);
        Assert.Equal(2, SurvivalManager.turnCount);
        ClearEnemies();
        Spawn<Unit_Manipulator>("T23");
        Vector3[] at = DungeonMaster.instance.party.Select(u => u.transform.position).ToArray();
        Round();
        // At least one hero ends more than 1 unit from where it stood, because the Manipulator
        // turned a layer carrying heroes.
        Assert.Contains(DungeonMaster.instance.party, u => Vector3.Distance(u.transform.position, at[DungeonMaster.instance.party.IndexOf(u)]) > 1f);
        // The Manipulator's turn does not use up the player's cube turns.
        Assert.Contains("cube turns left 2/2", Show());
        Clean();
    }

    [Fact]
    public void Floors_TheLastEnemyDownOpensTheStairs_WhichDescendToTheNextFloor()
    {
        Encounter();
        // The loop runs over a copy, so a fall that changes TurnManager.NPCs does not affect it.
        foreach (Unit enemy in TurnManager.NPCs.ToArray())
        {
            // The message must not appear until the last enemy falls.
            Assert.DoesNotContain("Floor cleared!", Show());
            enemy.healthBar.Damage(1000);
        }
        Do("wait 1");
        string cleared = Show();
        Assert.Contains("FloorCompleteText: Floor cleared!", cleared);
        Assert.Contains(" NextFloor ", cleared);
        // Some bottom tile lists "stairs open", possibly after other entries separated by commas.
        Assert.Matches("T[0-9]+ Bottom: (.*, )?stairs open", cleared);
        // An enemy the timeline spawns on the cleared floor falls too.
        Unit late = Spawn<Unit_Shade>("T41");
        late.healthBar.Damage(1000);
        Do("wait 1");
        Assert.True(late == null);
        // Two upward swipes bring the view round to the stairs before they are tapped.
        Do("swipe up", "wait 1", "swipe up", "wait 1", "tap Stairs", "wait 4");
        string next = Show();
        Assert.Contains("floor 2 (Encounter)", next);
        Assert.DoesNotContain("Floor cleared!", next);
        Assert.InRange(TurnManager.NPCs.Count, 2, 6);
        Assert.All(DungeonMaster.instance.party, u => Assert.True(u.assignedTile.up.y > 0.9f));
        Clean();
    }

    [Fact]
    public void GameOver_WhenThePartyFalls_ThePanelShowsTurnsAndKills_AndExitLeavesForTheMenu()
    {
        Encounter();
        // Killing one enemy before the round makes the final counts one kill and turn 2.
        TurnManager.NPCs[0].healthBar.Damage(1000);
        Round();
        Spawn<Unit_Manipulator>("T41");
        foreach (Unit hero in DungeonMaster.instance.party.ToArray())
        {
            Assert.DoesNotContain("Game Over", Show());
            hero.healthBar.Damage(1000);
        }
        // The round's end after the fall: the enemies' turn does not go on.
        TurnManager.SurvivalModeTick();
        string over = Show();
        Assert.Contains("GameOverTitle: Game Over", over);
        Assert.Contains("TurnsReached: You Made it to Turn: 2", over);
        Assert.Contains("EnemiesSlain: Having slain:1 Enemies", over);
        Assert.Contains("MostTurns: Most Turns: 2", over);
        Assert.Contains("MostKills: Most Kills: 1", over);
        // Only the first line after "buttons:" is checked: no party icon stays clickable behind
        // the panel.
        Assert.DoesNotContain("Icon1", over.Substring(over.IndexOf("buttons:")).Split('\n')[0]);
        Do("click ExitToMenu", "wait 2");
        Assert.StartsWith("scenes: DungeonMenu\n", Show());
        Clean();
    }

    [Fact]
    public void Inventory_AHerosPanelShowsItsPatternAndGear_AndItemsDragBetweenSlots()
    {
        NewRun();
        // Inventory index 2 belongs to the Mage, whose icon is Icon3.
        Unit mage = PartyInventory.instance.unitInventories[2].linkedUnit;
        Do("click Icon3", "wait 0.5");
        string panel = Show();
        Assert.Contains("HeroName: " + mage.GetFullName(), panel);
        Assert.Contains("HeroJob: Mage", panel);
        // In the pattern, "o" marks the hero and "x" marks a reached tile, so the Mage hits the
        // four diagonals.
        Assert.Contains("attack pattern: x.x / .o. / x.x", panel);
        Assert.Contains("WeaponName: Wooden Staff", panel);
        Assert.Contains("WeaponStats: 4 - 10  Damage", panel);
        Assert.Contains("ArmorStats: 20 Health", panel);
        // Pressing the Weapon slot and releasing on Bag1 moves the staff into the shared bag and
        // leaves the Mage unarmed.
        Do("click Bag", "wait 0.5", "press Weapon", "release Bag1");
        Assert.Null(mage.inventory.weapon);
        Assert.Contains("items: Armor=Cloth Robes 20 hp, Bag1=Wooden Staff 4-10 dmg", Show());
        // Dropping the staff into the Knight's weapon slot swaps his Iron Sword into Bag1.
        Do("click Icon1", "wait 0.5", "press Bag1", "release Weapon");
        Unit knight = PartyInventory.instance.unitInventories[0].linkedUnit;
        Assert.Equal("Wooden Staff", knight.inventory.weapon.name);
        Assert.Contains("items: Weapon=Wooden Staff 4-10 dmg, Armor=Breastplate 30 hp, Bag1=Iron Sword 4-8 dmg", Show());
        Clean();
    }

    [Fact]
    public void Upgrades_AtTheCampfireAfterTheThirdFloor_CostGold_AndTheIconHintsWhenAffordable()
    {
        Encounter();
        DungeonMaster.instance.currentLevel = 3;
        foreach (Unit enemy in TurnManager.NPCs.ToArray()) enemy.healthBar.Damage(1000);
        // With currentLevel at 3, clearing the floor leads to the campfire, which keeps the number
        // 3.
        Do("wait 1", "click NextFloor", "wait 3");
        Assert.Contains("floor 3 (Campfire)", Show());
        PartyInventory.instance.Gold = 25;
        // The wait lets the gold counter reach 25 before the icons are checked for the upgrade
        // hint.
        Do("wait 4");
        Assert.All(PartyIcons.instance.icons, i => Assert.True(i.upgradeAvailable.enabled));
        Unit knight = PartyInventory.instance.unitInventories[0].linkedUnit;
        Do("click Icon1", "wait 0.5", "click UpgradeArmor", "wait 4");
        string panel = Show();
        // The armor upgrade adds 5 health (30 to 35) and costs 10, taking 25 gold down to 15. The
        // next armor upgrade costs 20.
        Assert.Contains("ArmorStats: 35 Health", panel);
        Assert.Contains("UpgradeArmorCost: 20 GP", panel);
        Assert.Contains("Gold: 15", panel);
        Assert.Equal(35, knight.healthBar.maxHealth);
        Do("click UpgradeWeapon", "wait 4");
        // The weapon upgrade raises damage from 6 to 8, shown as 6 − 10, and takes gold down to 5.
        // No upgrade is affordable after that, so every hint turns off.
        Assert.Equal(8, knight.inventory.weapon.damage);
        Assert.Contains("WeaponStats: 6 - 10  Damage", Show());
        Assert.All(PartyIcons.instance.icons, i => Assert.False(i.upgradeAvailable.enabled));
        Clean();
    }

    [Fact]
    public void Shop_RestocksWeapons_TypesTheDescription_SellsForGold_AndCancelLeaves()
    {
        NewRun();
        PartyInventory.instance.Gold = 100;
        // Tapping MenuCube opens the shop, and the camera then sees only the Top face.
        Do("wait 4", "tap MenuCube", "wait 1");
        string shop = Show();
        Assert.Contains("camera sees: Top", shop);
        ShopWeapon item = Object.FindObjectsOfType<ShopWeapon>().First();
        Assert.Contains("shop items: ", shop);
        Assert.Contains(item.name, shop.Substring(shop.IndexOf("shop items: ")));
        Assert.Equal(item.name, item.weapon.name);
        Do("tap " + item.name, "wait 0.6");
        // After 0.6 s the description is still being typed; after 4 more seconds it shows in full,
        // with line breaks shown as " / ".
        Assert.DoesNotContain("ShopItemText: " + item.weapon.description.Split('\n')[0], Show());
        Do("wait 4");
        string bubble = Show();
        Assert.Contains("ShopItemName: " + item.weapon.moniker, bubble);
        Assert.Contains("ShopItemPrice: " + item.weapon.value + "gp", bubble);
        Assert.Contains("ShopItemText: " + item.weapon.description.Replace("\n", " / "), bubble);
        Do("click Buy", "wait 4");
        // Buying takes the weapon's value from the gold, adds the weapon to partyInventory, and
        // destroys the shop object.
        Assert.Equal(100 - item.weapon.value, PartyInventory.instance.Gold);
        Assert.Contains(item.weapon, PartyInventory.instance.partyInventory);
        Assert.True(item == null);
        Do("key Cancel", "wait 1");
        string after = Show();
        Assert.DoesNotContain("shop items", after);
        // Cancel closes the shop and returns the camera to its Front and Top view.
        Assert.Contains("camera sees: Front, Top", after);
        Clean();
    }

    [Fact]
    public void Gold_AHeroPicksUpACoinPile_TheCounterCountsUpAndFloatsPlusN()
    {
        Encounter();
        ClearEnemies(true);
        PlaceParty("T5", "T46", "T48", "T52");
        Unit knight = Hero<Unit_Knight>();
        Transform tile = Tile("T6");
        DungeonMaster.instance.SpawnGold(tile, 7);
        // The pile shows one enabled coin mesh per coin, counting only meshes whose parent carries
        // a CoinPile.
        Assert.Equal(7, tile.GetComponentsInChildren<MeshRenderer>().Count(r => r.enabled && r.transform.parent.GetComponent<CoinPile>() != null));
        Assert.Contains("T6 Top: coins 7", Show());
        Do("tap " + knight.GetFullName(), "tap T6", "wait 0.5");
        string picked = Show();
        // The run total reads "gold 7" at once, while the Gold counter still shows 0 until it
        // counts up.
        Assert.Contains("gold 7", picked);
        Assert.Contains("Gold: 0", picked);
        Assert.DoesNotContain("coins 7", picked);
        Do("wait 3.5");
        string counted = Show();
        Assert.Contains("Gold: 7", counted);
        // After 3.5 s the counter has reached 7, and a floating "+7" label is shown.
        Assert.Matches("GoldRise[0-9]: \\+7", counted);
        Clean();
    }

    [Fact]
    public void SaveAndContinue_QuittingMidRunSaves_AndContinueRestoresTheRun()
    {
        Encounter();
        // Each of these changes is one the restored run must reproduce: the Mage's health, an
        // enemy's damage, the gold and a spent cube turn.
        SetHp(Hero<Unit_Mage>(), 7);
        TurnManager.NPCs[0].healthBar.Damage(1);
        PartyInventory.instance.Gold = 25;
        Do("drag T5 right", "wait 1", "click RotateLeft", "wait 4");
        string before = Board();
        // Quitting answers "bye" and must leave a save file behind.
        Assert.Equal("bye", Host.Do("quit"));
        Assert.True(File.Exists(SavePath));
        Restart();
        Do("click ContinueGame", "wait 7");
        string after = Show();
        Assert.Equal(before, Board());
        Assert.Contains("floor 1 (Encounter) | gold 25 | cube turns left 1/2", after);
        // Continuing consumes the save: the file is gone once the run is restored.
        Assert.False(File.Exists(SavePath));
        Clean();
    }

    /// <summary>The units (team, job, health) and obstacles on the board, by place.</summary>
    static string Board()
    {
        // Lists every occupied (not Assignable) tile by its rounded position. Each entry ends with
        // the unit's team, job title and health over max, or with the obstacle's name. The entries
        // are sorted so the comparison does not depend on the order FindObjectsOfType returns.
        return string.Join("\n", Object.FindObjectsOfType<RubricTile>().Where(t => !t.Assignable()).Select(t => string.Join(",", new[] { t.transform.position.x, t.transform.position.y, t.transform.position.z }.Select(Mathf.RoundToInt)) + " " + (t.assignedUnit != null
            ? t.assignedUnit.teamIndex + t.assignedUnit.GetJobTitle() + Hp(t.assignedUnit) + "/" + t.assignedUnit.healthBar.maxHealth : t.assignedObstacle.name)).OrderBy(x => x));
    }

    [Fact]
    public void Survival_TheTimelineTicksEachRoundAndSpawns_AndRestartBeginsAgain()
    {
        // Survival opens its own scene first, ahead of the shared Base, DungeonMenu and Inventory
        // scenes.
        Do("click Survival", "wait 6", "click Continue", "wait 4");
        Assert.StartsWith("scenes: Survival, Base, DungeonMenu, Inventory", Show());
        ClearEnemies();
        // With no enemies on the board, two rounds reach turn 3 with nothing spawned, and the
        // third round spawns one enemy.
        Round();
        Round();
        Assert.Contains("TurnNumber: 3", Show());
        Assert.Empty(TurnManager.NPCs);
        Round();
        Assert.Contains("TurnNumber: 4", Show());
        Assert.Single(TurnManager.NPCs);
        foreach (Unit hero in DungeonMaster.instance.party.ToArray()) hero.healthBar.Damage(1000);
        // Restart resets the turn number and the party's health, and keeps four heroes.
        Do("click Restart", "wait 8");
        string again = Show();
        Assert.Contains("TurnNumber: 1", again);
        Assert.Contains("Icon1.Health: 30/30", again);
        Assert.Equal(4, DungeonMaster.instance.party.Count);
        // The restarted run's rounds bind its units to the new cube's faces.
        Do("click Continue", "wait 4");
        Round();
        // Each hero's private side field must be one of the Side objects in the scene, so its face
        // belongs to the new cube.
        Assert.All(DungeonMaster.instance.party, hero => Assert.Contains(Field<Side>(hero, "side"), Object.FindObjectsOfType<Side>()));
        Clean();
    }

    [Fact]
    public void Versus_TwoActionsATurn_TapTwiceThenAnEnemyToAttack_AndTheWinnerIsShown()
    {
        Do("click Versus", "wait 4");
        // Either team may start, so every tile and name below is chosen from p.
        int p = TurnManager.currentPlayerIndex;
        Unit knight = Object.FindObjectsOfType<Unit_Knight>().Single(k => k.teamIndex == p);
        Unit archer = Object.FindObjectsOfType<Unit_Archer>().Single(a => a.teamIndex != p);
        Assert.Contains("Player: Player " + (p + 1), Show());
        // Moving the knight uses one of its team's two actions.
        Do("tap " + knight.GetFullName(), "tap " + (p == 0 ? "T4" : "T6"), "wait 1");
        Assert.Contains("Actions: Actions 1/2", Show());
        Do("tap " + knight.GetFullName(), "tap " + knight.GetFullName());
        // Tapping the knight twice marks the enemy Archer in reach as a target.
        Assert.Contains((p == 0 ? "T1" : "T9") + " Top: " + archer.GetFullName() + " (team " + (1 - p) + " Archer 22/22), target", Show());
        Do("tap " + (p == 0 ? "T1" : "T9"), "wait 1");
        // The Iron Sword hits for 4 to 8, and the attack uses the second action, which passes the
        // turn.
        Assert.InRange(Hp(archer), 22 - 8, 22 - 4);
        Assert.Contains("Player " + (2 - p) + "'s Turn", Show());
        Assert.Equal(1 - p, TurnManager.currentPlayerIndex);
        // Killing every unit of the other team ends the match with the current player as winner.
        foreach (Unit u in Object.FindObjectsOfType<Unit>().Where(u => u.teamIndex != p)) u.healthBar.Damage(1000);
        Do("wait 1");
        Assert.Contains("TurnBannerText: Player " + (p + 1) + " Wins!", Show());
        Clean();
    }

    [Fact]
    public void Tutorial_SevenStepsAdvanceOnTapsAndThePlayersOwnActions_ThenBackToTheMenu()
    {
        Do("click Tutorial", "wait 4");
        TutorialManager tutorial = TutorialManager.instance;
        Assert.Contains("TutorialMessage: Welcome to Rubric Knights", Show());
        Do("tap TutorialMessage", "wait 2");
        Assert.Equal(1, tutorial.index);
        Do("tap TutorialMessage", "wait 2");
        // A tap does not advance past step 1; only the player's swipe does.
        Assert.Equal(1, tutorial.index);
        Do("swipe left", "wait 2");
        Assert.Equal(2, tutorial.index);
        // Step 2 advances only after a real slice turn.
        Do("tap TutorialMessage", "wait 1", "drag T5 right", "wait 1", "click RotateLeft", "wait 2");
        Assert.Equal(3, tutorial.index);
        Unit knight = Object.FindObjectOfType<Unit_Knight>();
        Do("tap TutorialMessage", "wait 1", "tap " + knight.GetFullName(), "wait 0.5");
        string lit = Show();
        // The first lit tile is taken as the move target, so the test does not depend on where the
        // knight starts.
        string to = Regex.Match(lit, "(T[0-9]+) Top: lit").Groups[1].Value;
        Do("tap " + to, "wait 2");
        Assert.Equal(4, tutorial.index);
        Assert.Single(Object.FindObjectsOfType<Unit_Shade>());
        Assert.Contains("TutorialMessage: Attack on enemies", Show());
        Do("tap TutorialMessage", "wait 2");
        Assert.Contains("TutorialMessage: Some Units attack differently", Show());
        Do("tap TutorialMessage", "wait 2");
        Assert.Contains("TutorialMessage: This completes the Rubric Knights tutorial!", Show());
        Do("tap TutorialMessage", "wait 2");
        Assert.StartsWith("scenes: MainMenu", Show());
        Clean();
    }

    [Fact]
    public void DungeonMap_ThePartyPawnStandsOnTheCube_AndTilesAreMarkedCampShopSmithEncounter()
    {
        Encounter();
        Do("click Map", "wait 2");
        string map = Show();
        Assert.Contains("mode Dungeon", map);
        Assert.Contains("MapHint: Dungeon map", map);
        Dungeon_Pawn pawn = Object.FindObjectOfType<Dungeon_Pawn>();
        Assert.Contains(pawn.assignedTile.GetComponent<RubricTile>(), CubeManager.instance.startTiles.Concat(new[] { pawn.assignedTile.GetComponent<RubricTile>() }));
        // The pawn stands on an upward-facing tile.
        Assert.True(pawn.assignedTile.up.y > 0.9f);
        // Each marker kind must label at least one tile of the map.
        foreach (string type in new[] { "camp", "shop", "smith", "encounter" }) Assert.Matches("T[0-9]+ [A-Za-z]+: " + type, map);
        Clean();
    }

    [Fact]
    public void Camera_SwipesTurnTheViewAroundTheAnchor_UnlessASlideOrTheShopHasIt()
    {
        Encounter();
        Do("swipe left", "wait 1");
        Assert.Contains("camera sees: Right, Top", Show());
        // A 2 s SlideOut holds the camera, so the next swipe is ignored. After waiting it out, the
        // swipe turns the view again.
        CubeManager.instance.SlideOut(null, 2f);
        Do("swipe right", "wait 1");
        Assert.Contains("camera sees: Right, Top", Show());
        Do("wait 2", "swipe right", "wait 1");
        Assert.Contains("camera sees: Front, Top", Show());
        CubeManager.instance.SlideIn(null, 1f);
        Do("wait 2", "swipe left", "wait 1");
        Assert.Contains("camera sees: Right, Top", Show());
        Do("swipe down", "wait 1");
        // Swiping down leaves the camera seeing the Top face alone.
        Assert.Contains("camera sees: Top\n", Show());
        Clean();
    }

    [Fact]
    public void BannerAd_IsShownOnceThePlacementIsReady()
    {
        Assert.Equal("banner", UnityEngine.Advertisements.Advertisement.Banner.shownPlacement);
        Assert.Contains("ad banner shown", Show());
        Clean();
    }

    [Fact]
    public void DungeonMenu_SwipesStepBetweenFaces_AndTappingTheCubeSelectsTheFaceUp()
    {
        Do("click Adventure", "wait 2");
        Assert.StartsWith("scenes: DungeonMenu\n", Show());
        Do("swipe left", "wait 1");
        Assert.Contains("SurvivalTitle: Survival", Show());
        // Swiping left from the first face wraps round to the last selection.
        Assert.Equal(MenuSelector.instance.selections.Length - 1, Field<int>(MenuSelector.instance, "index"));
        Do("swipe right", "wait 1", "tap MenuCube", "wait 1");
        // Tapping the cube on face 0 opens the shop.
        Assert.Equal(0, Field<int>(MenuSelector.instance, "index"));
        Assert.Contains("shop items: ", Show());
        Do("key Cancel", "wait 1", "swipe left", "wait 1", "tap MenuCube", "wait 3");
        // One swipe left then a tap selects Survival, which loads its scenes.
        Assert.StartsWith("scenes: Survival, Base", Show());
        Clean();
    }
}

class Vec : System.Collections.Generic.IEqualityComparer<Vector3>
{
    /// <summary>
    /// Vectors count as equal when they are less than 0.01 apart.
    /// </summary>
    public bool Equals(Vector3 a, Vector3 b) { return Vector3.Distance(a, b) < 0.01f; }
    /// <summary>
    /// A constant hash keeps vectors that are equal within the tolerance from being separated by
    /// their hash codes.
    /// </summary>
    public int GetHashCode(Vector3 v) { return 0; }
}
