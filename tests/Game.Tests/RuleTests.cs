/*
 * Checks the rules beneath the jobs directly. Each fact sets up an encounter or a new run through
 * the shared GameTest helpers, then calls game methods such as GetAttackOptions, NpcTick, the
 * Blacksmith's smithing, SaveLoadSystem and SurvivalManager's timeline. Their results are compared
 * with stated numbers or with the JSON libraries loaded from Resources. Names and Library turn
 * tiles and library entries into values that can be compared, and every fact ends with Clean.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Text.Json;
using Manager;
using UnityEngine;
using Xunit;

/// <summary>The rules the jobs rest on, reached through the example's scenes, then the game's own methods.</summary>
public class RuleTests : GameTest
{
    static string Names(Transform[] tiles)
    {
        Host.Show();
        // Names are sorted by the number after the first letter, so "T10" follows "T9" instead of
        // "T1".
        return string.Join(" ", tiles.Select(t => t.name).OrderBy(n => int.Parse(n.Substring(1))));
    }

    [Fact]
    public void AttackPatterns_KnightNeighbours_MageDiagonals_ArcherL_ScoutAroundCorners()
    {
        Encounter();
        ClearEnemies(true);
        PlaceParty("T5", "T1", "T5", "T1");
        // From T5 the knight reaches the orthogonal neighbours and the mage the diagonals. The
        // scout's list reaches T30 and T37, which lie beyond the face's corners.
        Assert.Equal("T2 T4 T6 T8", Names(Hero<Unit_Knight>().GetAttackOptions()));
        Assert.Equal("T1 T3 T7 T9", Names(Hero<Unit_Mage>().GetAttackOptions()));
        Assert.Equal("T6 T8", Names(Hero<Unit_Archer>().GetAttackOptions()));
        Assert.Equal("T2 T4 T30 T37", Names(Hero<Unit_Scout>().GetAttackOptions()));
        Clean();
    }

    [Fact]
    public void Damage_IsTheWeaponsPlusOrMinusItsVariance_AndShieldTakesNoneFromTheFront()
    {
        Encounter();
        ClearEnemies(true);
        PlaceParty("T5", "T46", "T48", "T52");
        Unit knight = Hero<Unit_Knight>();
        Unit shade = Spawn<Unit_Shade>("T2");
        Unit shield = Spawn<Unit_Shield>("T8");
        // Raising the Shade to 1000 health lets twelve hits land without killing it.
        shade.healthBar.maxHealth = 1000;
        SetHp(shade, 1000);
        HashSet<int> seen = new HashSet<int>();
        for (int i = 0; i < 12; i++)
        {
            int before = Hp(shade);
            Strike(knight);
            // The knight's weapon deals 6 ± 2, so each hit takes between 4 and 8.
            Assert.InRange(before - Hp(shade), 4, 8);
            seen.Add(before - Hp(shade));
        }
        // Twelve hits must show at least three different amounts, so the variance is random and
        // not fixed.
        Assert.True(seen.Count >= 3);
        // The shield on T8 is in the knight's reach but faces him, so it is still at full health
        // (24).
        Assert.Equal(24, Hp(shield));
        Place(knight, "T9");
        Strike(knight);
        // Struck from T9 instead, the shield takes a normal 4 to 8.
        Assert.InRange(Hp(shield), 24 - 8, 24 - 4);
        Clean();
    }

    [Fact]
    public void DamageNumber_RisesOneFromAboveTheHitUnit()
    {
        Encounter();
        Unit knight = Hero<Unit_Knight>();
        Vector3 start = knight.transform.position + knight.transform.up;
        knight.healthBar.Damage(5);
        DamageText text = Object.FindObjectsOfType<DamageText>().Single(d => Field<bool>(d, "inUse"));
        Engine.Run(4f);
        // The label starts one unit along the knight's up vector and, after 4 s, has risen one
        // unit in world up.
        Assert.Equal(start + Vector3.up, text.transform.position, new Vec());
        Clean();
    }

    [Fact]
    public void Slime_SplitsOnceWhenHitAtHalfHealth_TheCopyKeepsItsHealth()
    {
        Encounter();
        ClearEnemies(true);
        PlaceParty("T5", "T46", "T48", "T52");
        Unit slime = Spawn<Unit_Slime>("T2");
        slime.healthBar.maxHealth = 100;
        SetHp(slime, 51);
        Strike(Hero<Unit_Knight>());
        // At 51 of 100 the slime is above half health when struck, so it does not split even
        // though the hit takes it below half.
        Assert.Single(Object.FindObjectsOfType<Unit_Slime>());
        int hp = Hp(slime);
        Strike(Hero<Unit_Knight>());
        Unit copy = Object.FindObjectsOfType<Unit_Slime>().Single(s => s != slime);
        // The copy gets the health the slime had before the second hit, and only the original
        // takes that hit's 4 to 8.
        Assert.Equal(hp, Hp(copy));
        Assert.InRange(Hp(slime), hp - 8, hp - 4);
        Assert.Contains(copy, TurnManager.NPCs);
        Assert.Same(copy, copy.assignedTile.GetComponent<RubricTile>().assignedUnit);
        // The copy lands on an adjacent tile, 1.1 to 1.8 away.
        Assert.InRange(Vector3.Distance(copy.assignedTile.position, slime.assignedTile.position), 1.1f, 1.8f);
        Strike(Hero<Unit_Knight>());
        // A third hit makes no further copy: a slime splits only once.
        Assert.Equal(2, Object.FindObjectsOfType<Unit_Slime>().Length);
        Clean();
    }

    [Fact]
    public void Burrower_BurrowsBesideTheWeakestHero_EmergesToAttack_ThenRests()
    {
        Encounter();
        ClearEnemies(true);
        PlaceParty("T37", "T39", "T5", "T43");
        Unit mage = Hero<Unit_Mage>();
        SetHp(mage, 15);
        Unit burrower = Spawn<Unit_Burrower>("T23");
        burrower.NpcTick(true);
        // The burrower surfaces next to T5, where the Mage stands as the weakest hero at 15 of 20.
        Assert.Contains(TileOf(burrower), new[] { "T2", "T4", "T6", "T8" });
        Assert.False(burrower.isTargetable);
        // While burrowed it cannot be targeted; its attack brings it out and costs the Mage 3 to
        // 5.
        Strike(burrower);
        Assert.True(burrower.isTargetable);
        Assert.InRange(Hp(mage), 15 - 5, 15 - 3);
        int hp = Hp(mage);
        burrower.NpcTick(true);
        Strike(burrower);
        // On the next tick it rests, so the attack after that does no damage.
        Assert.Equal(hp, Hp(mage));
        Clean();
    }

    [Fact]
    public void Beholder_AfterATurnEndingInReach_RestsItsNextAttack()
    {
        Encounter();
        ClearEnemies(true);
        PlaceParty("T46", "T48", "T2", "T52");
        Unit mage = Hero<Unit_Mage>();
        Unit beholder = Spawn<Unit_Beholder>("T8");
        Strike(beholder);
        int hp = Hp(mage);
        Assert.InRange(hp, 20 - 8, 20 - 4);
        beholder.NpcTick(true);
        // The beholder ended its tick in reach and stays on T8. Its next attack does nothing, and
        // the one after a second tick hits again.
        Assert.Equal("T8", TileOf(beholder));
        Strike(beholder);
        Assert.Equal(hp, Hp(mage));
        beholder.NpcTick(true);
        Strike(beholder);
        Assert.InRange(Hp(mage), hp - 8, hp - 4);
        Clean();
    }

    [Fact]
    public void Forceful_PushesTheTargetOneTileAway_UnlessThatTileIsTaken()
    {
        Encounter();
        ClearEnemies(true);
        PlaceParty("T5", "T46", "T6", "T52");
        Unit pusher = Spawn<Unit_Pusher>("T4");
        Unit knight = Hero<Unit_Knight>();
        Strike(pusher);
        // T6 is occupied, so the push fails: the knight stays on T5 but still takes damage.
        Assert.Equal("T5", TileOf(knight));
        Assert.True(Hp(knight) < 30);
        Place(Hero<Unit_Mage>(), "T48");
        Strike(pusher);
        // With T6 free, the knight is pushed onto it, T5 is cleared, and he stands 0.85 above the
        // new tile.
        Assert.Equal("T6", TileOf(knight));
        Assert.Null(Obj("T5").GetComponent<RubricTile>().assignedUnit);
        Assert.Equal(knight.transform.position, Tile("T6").position + Vector3.up * 0.85f, new Vec());
        Clean();
    }

    [Fact]
    public void ArmorTrait_RegeneratingHealsItsWearerAtTheStartOfEachPlayerTurn()
    {
        Encounter();
        ClearEnemies(true);
        Unit knight = Hero<Unit_Knight>();
        knight.inventory.armor.traits = new Trait.ArmorTrait[] { new Trait.ArmorTrait.Regenerating() };
        SetHp(knight, 20);
        SetHp(Hero<Unit_Mage>(), 15);
        Round();
        // Regenerating heals 2 at the start of each player turn, taking the knight from 20 to 22
        // to 24. The Mage, without the trait, stays at 15.
        Assert.Equal(22, Hp(knight));
        Assert.Equal(15, Hp(Hero<Unit_Mage>()));
        Round();
        Assert.Equal(24, Hp(knight));
        Clean();
    }

    [Fact]
    public void Blacksmith_EnchantsByTier_AddsItsBonus_AndListsEachTraitInTheDescription()
    {
        NewRun();
        JsonElement[] weapons = Library("weapon_library", "weapons");
        JsonElement[] armors = Library("armor_library", "armor");
        bool traits = false;
        for (int i = 0; i < 30; i++)
        {
            // Tiers cycle through 0, 5, 10 and 15 while the weapon index cycles through the
            // library.
            int tier = i % 4 * 5, index = i % weapons.Length;
            Blacksmith.RetrieveBaseGear();
            Weapon w = Blacksmith.SmithWeapon(tier, index);
            // The enchant is the tier or one more.
            Assert.InRange(w.enchant, tier, tier + 1);
            // Each enchant adds 2 damage. For example, a base of 6 at enchant 5 gives 16.
            Assert.Equal(weapons[index].GetProperty("damage").GetInt32() + 2 * w.enchant, w.damage);
            // The moniker shows "+N " before the name only when the weapon is enchanted.
            Assert.Equal((w.enchant > 0 ? "+" + w.enchant + " " : "") + w.name, w.moniker);
            // The description is the library text plus one "-Forceful 1" line for each weapon
            // trait.
            Assert.Equal(weapons[index].GetProperty("description").GetString() + string.Concat(w.traits.Select(t => "\n-Forceful 1")), w.description);
            Armor a = Blacksmith.SmithArmor(tier, index % armors.Length);
            // Each enchant adds 5 armor health.
            Assert.Equal(armors[index % armors.Length].GetProperty("health").GetInt32() + 5 * a.enchant, a.health);
            Assert.Equal(armors[index % armors.Length].GetProperty("description").GetString() + string.Concat(a.traits.Select(t => "\n-Regenerating 2")), a.description);
            // Unenchanted weapons get no traits.
            Assert.True(w.enchant > 0 || w.traits.Length == 0);
            traits |= w.traits.Length > 0 && a.traits.Length > 0;
        }
        // In 30 rolls, at least one weapon and armor pair must both have traits.
        Assert.True(traits);
        Clean();
    }

    [Fact]
    public void Blacksmith_ArmorSmithedAgainFromOneEntry_ListsOnlyItsOwnTraits()
    {
        NewRun();
        string description = Library("armor_library", "armor")[0].GetProperty("description").GetString();
        Armor[] smithed = Enumerable.Range(0, 10).Select(i => Blacksmith.SmithArmor(10, 0)).ToArray();
        // Each armor lists only its own traits, so trait lines do not pile up across repeated
        // smithing of the same entry.
        Assert.All(smithed, a => Assert.Equal(description + string.Concat(a.traits.Select(t => "\n-Regenerating 2")), a.description));
        Clean();
    }

    [Fact]
    public void Restock_CanOpenWithAnyWeaponOfTheLibrary()
    {
        NewRun();
        JsonElement[] weapons = Library("weapon_library", "weapons");
        string[] firsts = Enumerable.Range(0, 20).Select(i => Blacksmith.RestockWeapons()[0].name).ToArray();
        // In 20 restocks, the first item must at least once be one of the library's first two
        // weapons.
        Assert.Contains(firsts, n => n == weapons[0].GetProperty("name").GetString() || n == weapons[1].GetProperty("name").GetString());
        Clean();
    }

    static JsonElement[] Library(string file, string field)
    {
        // The library is read from a TextAsset under Resources/JSON, and the array under the given
        // field is returned.
        TextAsset json = (TextAsset)Resources.Load("JSON/" + file, typeof(TextAsset));
        return JsonDocument.Parse(json.text).RootElement.GetProperty(field).EnumerateArray().ToArray();
    }

    [Fact]
    public void UpgradeCost_GrowsWithTheEnchant_AndGoldThatFallsShortIsRefused()
    {
        NewRun();
        PartyInventory.instance.Gold = 15;
        Do("wait 4", "click Icon1", "wait 0.5");
        // With 15 gold, the first weapon upgrade costs 10 and leaves 5. The next costs 20, so it
        // is refused.
        Assert.Contains("UpgradeWeaponCost: 10 GP", Show());
        Do("click UpgradeWeapon", "wait 4");
        Assert.Contains("UpgradeWeaponCost: 20 GP", Show());
        Assert.Equal("'UpgradeWeapon' cannot be clicked now", Host.Do("click UpgradeWeapon"));
        Assert.Equal(5, PartyInventory.instance.Gold);
        Assert.Equal(1, PartyInventory.instance.unitInventories[0].weapon.enchant);
        Do("click Icon1", "wait 0.5", "tap MenuCube", "wait 1");
        ShopWeapon item = Object.FindObjectsOfType<ShopWeapon>().First();
        Do("tap " + item.name, "wait 1", "click Buy", "wait 1");
        // A shop purchase with 5 gold is also refused: the gold is unchanged, the bag stays empty,
        // and the item stays listed.
        Assert.Equal(5, PartyInventory.instance.Gold);
        Assert.Empty(PartyInventory.instance.partyInventory);
        Assert.Contains(item.name, Show());
        Clean();
    }

    [Fact]
    public void GoldCounter_CountsEvenThousandsInAboutTwoSeconds()
    {
        NewRun();
        PartyInventory.instance.Gold = 5000;
        Do("wait 5");
        // Even 5000 gold is counted up within the 5 s wait.
        Assert.Contains("Gold: 5000", Show());
        Clean();
    }

    [Fact]
    public void GoldCounter_AChangeWhileItCountsStopsTheOldCount_SoItEndsOnTheNewTotal()
    {
        NewRun();
        PartyInventory.instance.Gold = 100;
        Do("wait 0.5");
        PartyInventory.instance.Gold = 40;
        Do("wait 5");
        // Matching "\s" after 40 rules out a count that went on to a different number, such as
        // 400.
        Assert.Matches("Gold: 40\\s", Show());
        Clean();
    }

    [System.Serializable]
    class Foreign : Accessory { }

    [Fact]
    public void SaveLoad_RoundTripKeepsGearHealthAndFloor_AndTheBinderRefusesAForeignType()
    {
        Encounter();
        Unit knight = Hero<Unit_Knight>();
        // The upgrade raises the Iron Sword's damage from 6 to 8, which the save must keep.
        knight.inventory.weapon.Upgrade();
        knight.inventory.weapon.traits = new Trait.WeaponTrait[] { new Trait.WeaponTrait.Forceful() };
        knight.inventory.armor.traits = new Trait.ArmorTrait[] { new Trait.ArmorTrait.Regenerating() };
        SetHp(knight, 12);
        SaveLoadSystem.Save();
        SaveLoadSystem.currentSave = null;
        // currentSave is cleared first, so the values checked below can only come from the file.
        // Loading deletes that file.
        SaveLoadSystem.LoadGame();
        Assert.False(File.Exists(SavePath));
        SaveLoadSystem.SaveData save = SaveLoadSystem.currentSave;
        SaveLoadSystem.SaveData.UnitState k = save.playerUnits.Single(u => u.unitType == PartyManager.Job.Fighter);
        Assert.Equal(12, k.currentHealth);
        Assert.Equal(8, k.inventory.weapon.damage);
        Assert.IsType<Trait.WeaponTrait.Forceful>(k.inventory.weapon.traits.Single());
        Assert.IsType<Trait.ArmorTrait.Regenerating>(k.inventory.armor.traits.Single());
        Assert.Equal(knight.assignedTile.position, k.assignedTilePosition.GetVector());
        // Enemies are saved in TurnManager.NPCs order, each with its spawn library index.
        Assert.Equal(TurnManager.NPCs.Select(n => n.spawnLibraryIndex), save.enemyUnits.Select(e => e.spawnIndex));
        Assert.Equal(1, save.currentFloor);
        Assert.Equal(DungeonMaster.FloorType.Encounter, save.floor);
        save.playerUnits[0].inventory.accessory = new Foreign();
        // The save is rewritten with the test's own accessory type, and loading it must throw
        // SerializationException.
        using (FileStream stream = new FileStream(SavePath, FileMode.Create))
            new BinaryFormatter().Serialize(stream, save);
        Assert.Throws<SerializationException>(() => SaveLoadSystem.LoadGame());
        Clean();
    }

    [Fact]
    public void HighScores_AreKeptInPlayerPrefs_AndALowerRunLeavesThem()
    {
        Encounter();
        SurvivalManager.turnCount = 9;
        SurvivalManager.kills = 4;
        foreach (Unit hero in DungeonMaster.instance.party.ToArray()) hero.healthBar.Damage(1000);
        // A wipe at turn 9 with 4 kills records both as the best results.
        Assert.Contains("MostTurns: Most Turns: 9", Show());
        Restart();
        Encounter();
        foreach (Unit hero in DungeonMaster.instance.party.ToArray()) hero.healthBar.Damage(1000);
        string over = Show();
        Assert.Contains("TurnsReached: You Made it to Turn: 1", over);
        // A later run that falls at turn 1 leaves the stored bests of 9 turns and 4 kills in
        // PlayerPrefs.
        Assert.Contains("MostTurns: Most Turns: 9", over);
        Assert.Contains("MostKills: Most Kills: 4", over);
        Assert.Equal(9, PlayerPrefs.GetInt("HighScore_Turns"));
        Clean();
    }

    [Fact]
    public void SurvivalTimeline_KeepsItsLength_AndSpawnsWhatItsFrontSays()
    {
        Encounter();
        ClearEnemies();
        int enemies = 0, items = 0;
        for (int i = 0; i < 20; i++)
        {
            SurvivalManager.TickEvent next = SurvivalManager.timeline[0];
            // The first two events are None and the third is SpawnEnemy.
            if (i < 3) Assert.Equal(i < 2 ? SurvivalManager.TickEvent.None : SurvivalManager.TickEvent.SpawnEnemy, next);
            enemies += next == SurvivalManager.TickEvent.SpawnEnemy ? 1 : 0;
            items += next == SurvivalManager.TickEvent.SpawnItem ? 1 : 0;
            SurvivalManager.manager.Tick();
            Do("wait 0.4");
            // After every tick the timeline holds three events again, and the spawned enemies and
            // items match what its front said.
            Assert.Equal(3, SurvivalManager.timeline.Count);
            Assert.Equal(enemies, TurnManager.NPCs.Count);
            Assert.Equal(items, Object.FindObjectsOfType<Item>().Length);
        }
        // Twenty ticks from turn 1 reach turn 21.
        Assert.Contains("TurnNumber: 21", Show());
        Clean();
    }

    [Fact]
    public void Floors_EveryThirdFloorEndsAtTheCampfire()
    {
        Encounter();
        // Clearing floors 1 and 2 leads to encounters; clearing the third leads to the campfire,
        // which keeps the number 3.
        foreach (string next in new[] { "floor 2 (Encounter)", "floor 3 (Encounter)", "floor 3 (Campfire)" })
        {
            foreach (Unit enemy in TurnManager.NPCs.ToArray()) enemy.healthBar.Damage(1000);
            Do("wait 1", "click NextFloor", "wait 4");
            Assert.Contains(next, Show());
        }
        Assert.Contains(" Rest Continue ", Show());
        Do("click Continue", "wait 4");
        Assert.Contains("floor 4 (Encounter)", Show());
        Clean();
    }

    [Fact]
    public void ClearNPCs_TakesTheFloorsEnemiesOutOfTheScene()
    {
        Encounter();
        GameObject[] enemies = TurnManager.NPCs.Select(u => u.gameObject).ToArray();
        TurnManager.instance.ClearNPCs();
        // One engine frame is run so the destroyed objects compare equal to null.
        Engine.Frame();
        Assert.All(enemies, e => Assert.True(e == null));
        Clean();
    }

    [Fact]
    public void Cube_CoveredTilesAreRemoved_AndAMiddleSliceTurnCarriesItsUnits()
    {
        Encounter();
        ClearEnemies(true);
        RubricTile[] tiles = Object.FindObjectsOfType<RubricTile>();
        Assert.Equal(54, tiles.Length);
        int tileLayer = 1 << LayerMask.NameToLayer("Tile");
        // No tile has another tile within 2 units along its forward-plus-up direction.
        Assert.All(tiles, t => Assert.False(Physics.Raycast(t.transform.position, t.transform.forward + t.transform.up, 2f, tileLayer)));
        // 27 cubes with 6 faces each give 162 faces. Beyond the 54 tiles, the other 108 faces are
        // left with neither a tile nor a collider.
        Assert.Equal(27 * 6 - 54, Object.FindObjectsOfType<Cube>().Sum(c => c.transform.Cast<Transform>().Count(t => t.GetComponent<RubricTile>() == null && t.GetComponent<Collider>() == null)));
        Unit knight = Hero<Unit_Knight>();
        PlaceParty("T2", "T46", "T48", "T52");
        Do("drag T5 right", "wait 1", "click RotateRight", "wait 1");
        // Turning the middle slice carries the knight from T2 onto a back-facing tile, 0.85 above
        // it.
        Assert.Equal(Vector3.back, knight.assignedTile.up, new Vec());
        Assert.Equal(knight.transform.position, knight.assignedTile.position + knight.assignedTile.up * 0.85f, new Vec());
        foreach (Vector3 n in new[] { Vector3.up, Vector3.down, Vector3.left, Vector3.right, Vector3.forward, Vector3.back })
            Assert.Equal(9, Object.FindObjectsOfType<RubricTile>().Count(t => Vector3.Distance(t.transform.up, n) < 0.01f && Vector3.Dot(t.transform.position, n) > 1.7f));
        Clean();
    }

    [Fact]
    public void Slice_EscapeWhileAMiddleSliceSplitsOut_LeavesEveryPieceInPlace()
    {
        Encounter();
        // A slow rotation speed keeps the slice still moving when Escape is pressed, and every
        // cube must end where it started.
        Selector.instance.rotSpeed = 1f;
        Vector3[] at = Object.FindObjectsOfType<Cube>().Select(c => c.transform.position).ToArray();
        Do("drag T5 right", "key Escape", "wait 2", "key Escape", "wait 1");
        Assert.Equal(at, Object.FindObjectsOfType<Cube>().Select(c => c.transform.position), new Vec());
        Assert.False(Selector.instance.seperated);
        Clean();
    }

    [Fact]
    public void Slice_WithTheRotateUIOff_TheDragThatSplitsAnOuterSliceTurnsIt()
    {
        Encounter();
        Selector.instance.useRotateUI = false;
        Do("drag T4 left", "wait 1");
        // With the rotate UI off, the drag turns the slice at once, so the top face no longer
        // reads in order and nothing stays split out.
        Assert.DoesNotContain("Top: T1 T2 T3 / T4 T5 T6 / T7 T8 T9", Show());
        Assert.False(Selector.instance.seperated);
        Clean();
    }

    [Fact]
    public void Selections_ARotateWhileTheBoxStillTurns_LeavesItAQuarterTurn()
    {
        Encounter();
        Transform box = Selections.instance.transform.GetChild(0);
        Vector3 up = box.up;
        Selections.instance.Rotate(1);
        Do("wait 0.1");
        Selections.instance.Rotate(1);
        Do("wait 1");
        // A second Rotate while the box is still turning leaves it a single quarter turn from
        // where it started, not two.
        Assert.Equal(90f, Vector3.Angle(up, box.up), 1);
        // Every selected cube must end parented under cubeParent.
        Assert.All(Selections.instance.selectedCubes, c => Assert.Same(Selections.instance.cubeParent, c.transform.parent));
        Clean();
    }

    [Fact]
    public void FreeCam_MouseXTurnsTheViewAroundUp()
    {
        Transform cam = new GameObject("FreeCam").AddComponent<FreeCam>().transform;
        Input.SetAxis("Mouse X", 30);
        Do("wait 0.1");
        // Mouse X turns the view about the up axis: forward stays level and swings towards +x.
        Assert.Equal(0f, cam.forward.y, 3);
        Assert.True(cam.forward.x > 0.1f);
        Clean();
    }

    [Fact]
    public void Round_StartedByTheLastCubeTurn_FindsTheFaceOfAnEnemyTheSliceCarried()
    {
        Encounter();
        ClearEnemies();
        PlaceParty("T5", "T2", "T3", "T6");
        // Spawned by the timeline: bound to no face until the round starts.
        SurvivalManager.manager.Spawn(SurvivalManager.manager.spawnLibrary.First(s => s.enemyPrefab.GetComponent<Unit_Shade>() != null).enemyPrefab, Tile("T41"));
        foreach (Unit hero in DungeonMaster.instance.party) hero.takenAction = true;
        TurnManager.cubeTurnsLeft = 1;
        // With every hero acted and one cube turn left, this turn ends the player's turn, and the
        // round must bind the carried enemy so turn 2 is reached.
        Do("drag T4 left", "wait 1", "click RotateLeft", "wait 3");
        Assert.Contains("TurnNumber: 2", Show());
        Clean();
    }

    [Fact]
    public void Round_WhileItsHitsTurnTheCube_NoSliceIsPulledOut()
    {
        Encounter();
        ClearEnemies();
        PlaceParty("T5", "T2", "T3", "T6");
        Spawn<Unit_Shade>("T4");
        Do("click EndTurn", "drag T7 left", "wait 0.5");
        // While the round's hits are turning the cube, a drag neither splits a slice out nor
        // offers the rotate buttons.
        Assert.DoesNotContain("RotateLeft", Show());
        Assert.False(Selector.instance.seperated);
        Clean();
    }

    [Fact]
    public void Versus_AMiddleSliceTurnTakesOneAction()
    {
        Do("click Versus", "wait 4");
        // Slices are turned on Player 1's turn.
        if (TurnManager.currentPlayerIndex == 1) TurnManager.EndTurn();
        Do("drag T2 left", "wait 1", "click RotateLeft", "wait 1");
        Assert.Contains("Player: Player 1", Show());
        // The slice turn takes one of Player 1's two actions and leaves the turn with them.
        Assert.Contains("Actions: Actions 1/2", Show());
        Clean();
    }
}
