/*
 * Builds every scene in code. Register maps each scene name to a static builder, and each builder
 * creates its objects and fills its components' fields and button callbacks directly. Builders
 * read which scenes are already loaded. Base leaves out the Map and Help buttons, the autosaver
 * and the companion scenes when Versus or Tutorial is present. DungeonMenu reuses Base's camera
 * instead of building its own rig. Shared helpers give Survival, Versus and Tutorial the same
 * TurnManager layout and banner. Program.Main calls Register before loading MainMenu by name.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using DG.Tweening;
using Manager;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using static Build;

/// <summary>
/// One builder per scene the scripts load by name. Base holds the board (cube, selector, camera,
/// effects, DungeonMaster); DungeonMenu the menu cube with the campfire and the shop; Inventory the
/// party panels; Survival, Versus and Tutorial each hold their TurnManager and the mode's own parts.
/// A new run is Base alone, whose SceneLoader brings DungeonMenu, Survival and Inventory beside it.
/// </summary>
public static partial class Scenes
{
    /// <summary>
    /// Maps each scene name to its builder method, so a later load by that exact name runs that
    /// builder. The names here and the names in the menu cube's scene lists must match.
    /// </summary>
    public static void Register()
    {
        SceneManager.AddBuilder("MainMenu", MainMenu);
        SceneManager.AddBuilder("Base", Base);
        SceneManager.AddBuilder("DungeonMenu", DungeonMenu);
        SceneManager.AddBuilder("Inventory", Inventory);
        SceneManager.AddBuilder("Survival", Survival);
        SceneManager.AddBuilder("Versus", Versus);
        SceneManager.AddBuilder("Tutorial", Tutorial);
    }

    /// <summary>
    /// True only while the named scene is loaded right now. What a builder produces therefore
    /// depends on what was loaded before it: Base built after Versus gets no Map button and no
    /// companion scenes.
    /// </summary>
    static bool Loaded(string scene) { return SceneManager.GetSceneByName(scene).isLoaded; }

    static void MainMenu()
    {
        // The menu has its own fixed camera 10 units back, not the jointed rig, so CameraMovement
        // is not involved here.
        GameObject cam = Obj("MainCamera", null, new Vector3(0, 0, -10));
        cam.tag = "MainCamera";
        cam.AddComponent<Camera>();
        Renderer fade = Rend<MeshRenderer>(Obj("Fade", cam.transform, Vector3.forward), Color.black);
        CanvasGroup menu = Group("Menu", null);
        Label("Title", menu.transform, "Cube Dungeon");
        MenuManager manager = Add<MenuManager>(Obj("MenuManager"));
        Btn("NewGame", menu.transform, manager.LoadNewGame);
        Button continueButton = Btn("ContinueGame", menu.transform, manager.ContinueGame);
        // Continue starts non-interactable. The same button is handed to the manager below, so
        // only the manager's code can enable it.
        continueButton.interactable = false;
        Btn("Adventure", menu.transform, manager.LoadAdventureMenu);
        Btn("Survival", menu.transform, manager.LoadSurvival);
        Btn("Versus", menu.transform, manager.LoadVersus);
        Btn("Tutorial", menu.transform, manager.GoToTutorial);
        CanvasGroup message = Group("TutorialMessage", null);
        Label("TutorialHint", message.transform, "New here? The tutorial shows how to turn the cube.");
        Btn("HideTutorial", message.transform, manager.HideTutorial);
        // The buttons above were bound to the manager's methods before these fields were set. That
        // is fine, because the delegates hold only the instance and read the fields when clicked.
        manager.group = menu;
        manager.fadeMat = fade;
        manager.tutorialMessage = message.gameObject;
        manager.continueButton = continueButton;
        Add<BannerAds>(Obj("Ads"));
    }

    /// <summary>
    /// The camera rig: horizontal joint, vertical joint (tilted to look down on the cube), main
    /// camera 20 units back with CameraMovement and OutlineEffect, and the fade in front of it.
    /// </summary>
    static CameraMovement Rig(Transform anchor)
    {
        Transform horizontal = Obj("HorizontalJoint").transform;
        Transform vertical = Obj("VerticalJoint", horizontal).transform;
        // A 30 degree tilt puts the camera, 20 units back along the joint's local back axis, above
        // the anchor and looking down. CameraMovement reads this angle as its starting pitch, so
        // one vertical turn gives 30+90=120, clamped to 90, or 30-90=-60.
        vertical.localRotation = Quaternion.Euler(30, 0, 0);
        // The camera must stay the direct child of the vertical joint, which is the child of the
        // horizontal joint. CameraMovement.Awake finds both joints through transform.parent and
        // its parent.
        GameObject cam = Obj("MainCamera", vertical, Vector3.back * 20);
        cam.tag = "MainCamera";
        cam.AddComponent<Camera>();
        Add<cakeslice.OutlineEffect>(cam);
        CameraMovement mover = Add<CameraMovement>(cam);
        // CameraMovement's LateUpdate tweens the horizontal joint to this anchor whenever the
        // anchor differs from the one it last followed.
        mover.anchor = anchor;
        mover.moveTime = 0.5f;
        mover.ease = Ease.InOutCubic;
        GameObject fade = Obj("Fade", cam.transform, Vector3.forward);
        Rend<MeshRenderer>(fade, Color.black);
        Add<FadeIn>(fade).canvasImage = Img("FadeImage", fade.transform);
        return mover;
    }

    static void Base()
    {
        // The rig, selections, cube and six face boxes all hang from this anchor, so moving it
        // moves the whole board.
        Transform anchor = Obj("EncounterAnchor").transform;
        Rig(anchor);
        Selections selections = Add<Selections>(Obj("Selections", anchor));
        CubeManager cube = Add<CubeManager>(Obj("Cube", anchor));
        // NameToLayer gives the layer's index and the shift turns it into a one-bit mask. Layer 8,
        // for example, gives 256.
        selections.cubeMask = 1 << LayerMask.NameToLayer("Cube");
        selections.cubeParent = cube.transform;
        cube.dimensions = new Vector3(3, 3, 3);
        cube.cubePrefab = Piece();
        cube.selectionPrefab = SelectBoxPrefab();
        cube.doorPrefab = Door();
        cube.obstaclesProps = new[] { Prop("Rock", true), Prop("Crate", true) };
        cube.decorationProps = new[] { Prop("Grass", false), Prop("Flowers", false) };
        cube.tileMaterials = new[] { Mat("Stone", Color.grey), Mat("Moss", Color.green) };
        cube.faceMaterial = Mat("TileFace", Color.white);
        cube.horizontalSelectMat = Mat("HorizontalSelect", Color.red);
        cube.verticalSelectMat = Mat("VerticalSelect", Color.green);
        cube.forwardSelectMat = Mat("ForwardSelect", Color.blue);
        cube.particleParent = Obj("CubeParticles").transform;

        // The six face boxes just around the tile layer, each face's box missing its neighbours' tiles.
        string[] sides = { "Top", "Bottom", "Right", "Left", "Back", "Front" };
        Vector3[] normals = { Vector3.up, Vector3.down, Vector3.right, Vector3.left, Vector3.forward, Vector3.back };
        Vector3[] tops = { Vector3.zero, new Vector3(180, 0, 0), new Vector3(0, 0, 90), new Vector3(0, 0, 270), new Vector3(270, 0, 0), new Vector3(90, 0, 0) };
        for (int i = 0; i < 6; i++)
        {
            // Each box sits 1.78 units out along its normal. The ids follow the array order: Top
            // 0, Bottom 1, Right 2, Left 3, Back 4, Front 5.
            Side side = Add<Side>(Obj(sides[i], anchor, normals[i] * 1.78f, "Ignore Raycast"));
            Vector3 n = normals[i];
            // The box is 0.2 thick along its normal and 3.3 across the other two axes. Top
            // (0,1,0), for example, gives (3.3, 0.2, 3.3) and Right gives (0.2, 3.3, 3.3).
            side.gameObject.AddComponent<BoxCollider>().size = new Vector3(n.x != 0 ? 0.2f : 3.3f, n.y != 0 ? 0.2f : 3.3f, n.z != 0 ? 0.2f : 3.3f);
            side.id = i;
            side.topRotation = tops[i];
        }

        GameObject selectorGo = Obj("Selector");
        selectorGo.transform.localScale = Vector3.one * 0.5f;
        Rend<MeshRenderer>(Obj("SelectorMesh", selectorGo.transform), Color.yellow);
        selectorGo.AddComponent<AudioSource>();
        Selector selector = Add<Selector>(selectorGo);
        // Each sound is a new clip object that carries only a name.
        selector.rotateSound = new AudioClip { name = "Rotate" };
        selector.unitSound = new AudioClip { name = "Unit" };
        selector.hitSound = new AudioClip { name = "Hit" };
        // All three arrow groups bind the same two Selector methods. They differ only in the
        // ArrowRotator axis each one is given.
        selector.horizontalArrows = Arrows("HorizontalArrows", selector, ArrowRotator.Axis.Y);
        selector.verticalArrows = Arrows("VerticalArrows", selector, ArrowRotator.Axis.X);
        selector.forwardArrows = Arrows("ForwardArrows", selector, ArrowRotator.Axis.Z);

        RectTransform hud = UI("Hud", null);
        DungeonMaster master = Add<DungeonMaster>(Obj("DungeonMaster"));
        master.partyPawn = Pawn();
        master.goldPilePrefab = CoinPilePrefab("GoldPile");
        master.floorDisplay = Label("Floor", hud);
        // A run means neither Versus nor Tutorial is loaded yet. Those mode scenes must therefore
        // be loaded before Base for Base to build their reduced board.
        bool run = !Loaded("Versus") && !Loaded("Tutorial");
        if (run) Btn("Map", hud, master.SwitchToDungeon);
        Add<CombatConnections>(Obj("CombatConnections")).connectPrefab = AttackLine();
        Add<ActionSequencer>(Obj("ActionSequencer"));
        SpecialEffects effects = Add<SpecialEffects>(Obj("SpecialEffects"));
        effects.clouds = Obj("Clouds", effects.transform).AddComponent<ParticleSystem>();
        effects.gold = Obj("GoldBurst", effects.transform).AddComponent<ParticleSystem>();
        // Eight floating damage labels are created ahead of time, each a TextMeshPro with a plain
        // red gradient and a DamageText component.
        for (int i = 1; i <= 8; i++)
        {
            GameObject text = Obj("Damage" + i);
            text.AddComponent<TextMeshPro>().colorGradient = new VertexGradient(Color.red);
            Add<DamageText>(text);
        }
        RectTransform turns = UI("CubeTurns", hud);
        // Four turn images with offsets 30, 60, 90 and 120, then the counter component is added on
        // their parent.
        for (int i = 1; i <= 4; i++) Img("Turn" + i, turns, i * 30);
        Add<CubeTurnCounter>(turns.gameObject);

        TutorialUI guides = Add<TutorialUI>(UI("Guides", hud).gameObject);
        // Each guide's close button calls its own toggle with false, so a guide closes only
        // itself. The help button shows the guides through ShowTutorial.
        guides.combatGuide = Guide("CombatGuide", guides, "Drag a tile's slice out of the cube and turn it with the arrows. Tap a hero, then a lit tile to move it. Attacks land when every hero has acted and every cube turn is spent, or at End Turn.", guides.ToggleCombatTutorial);
        guides.uiGuide = Guide("UIGuide", guides, "Gold, floor and cube turns left are shown at the top; party icons at the bottom open each hero's gear.", guides.ToggleUITutorial);
        guides.downtimeGuide = Guide("DowntimeGuide", guides, "At the campfire: Rest heals a third, Smith keeps a hero at the anvil, the shop face sells weapons.", guides.ToggleDowntimeTutorial);
        if (run) Btn("Help", hud, guides.ShowTutorial);

        SceneLoader loader = Add<SceneLoader>(Obj("SceneLoader"));
        loader.activeScene = "Base";
        // Outside a run the loader gets an empty list and brings no other scene in beside Base.
        loader.sceneNames = run ? new[] { "DungeonMenu", "Survival", "Inventory" } : new string[0];
        if (run) Add<AutoSaver>(Obj("AutoSaver"));
    }

    static CanvasGroup Arrows(string name, Selector selector, ArrowRotator.Axis axis)
    {
        CanvasGroup group = Group(name, null);
        Add<ArrowRotator>(group.gameObject).axis = axis;
        Btn("RotateLeft", group.transform, selector.RotateLeft);
        Btn("RotateRight", group.transform, selector.RotateRight);
        return group;
    }

    /// <summary>
    /// The lambda captures this guide's toggle delegate, so each close button is tied to the guide
    /// it was made for.
    /// </summary>
    static CanvasGroup Guide(string name, TutorialUI guides, string text, System.Action<bool> toggle)
    {
        CanvasGroup group = Group(name, guides.transform, 0);
        Label(name + "Text", group.transform, text);
        Btn("Close" + name, group.transform, () => toggle(false));
        return group;
    }

    /// <summary>The weapon names of the gear library, for the shop's slots.</summary>
    static IEnumerable<string> LibraryWeapons()
    {
        // Resources.Load returns null when no asset exists at that path. An empty sequence then
        // leaves the shop with no weapon slots.
        TextAsset json = (TextAsset)Resources.Load("JSON/weapon_library", typeof(TextAsset));
        if (json == null) return new string[0];
        // ToList runs the query inside the using block. The JsonElements read by the lazy Select
        // would be invalid once the document is disposed. Distinct drops repeated names, so a
        // weapon listed twice gets one slot.
        using (JsonDocument doc = JsonDocument.Parse(json.text))
            return doc.RootElement.GetProperty("weapons").EnumerateArray().Select(w => w.GetProperty("name").GetString()).Distinct().ToList();
    }

    /// <summary>
    /// The menu cube (campfire in a run, adventure menu alone): one selectable face per side, a tap
    /// on the cube selecting the face turned up; the shop on top with the campfire slots beside its
    /// weapons, and the camp UI.
    /// </summary>
    static void DungeonMenu()
    {
        GameObject cubeGo = Box("MenuCube", null, Vector3.zero, Vector3.one * 3.6f);
        MenuCube menuCube = Add<MenuCube>(cubeGo);
        // When Base is loaded, its tagged main camera and mover are reused. Standing alone, the
        // menu builds its own rig anchored on the cube.
        CameraMovement mover = Loaded("Base") ? Camera.main.GetComponent<CameraMovement>() : Rig(cubeGo.transform);

        string[] faces = { "Shop", "Camp", "Survival", "Versus", "Tutorial", "NewRun" };
        // These scene lists are matched to the faces by index. Shop and Camp load nothing. In each
        // mode list, Base comes after the mode scene, which Base's builder checks for.
        string[][] scenes = { new string[0], new string[0], new[] { "Survival", "Base" }, new[] { "Versus", "Base" }, new[] { "Tutorial", "Base" }, new[] { "Base" } };
        Vector3[] normals = { Vector3.up, Vector3.back, Vector3.right, Vector3.forward, Vector3.left, Vector3.down };
        List<MenuSelection> selections = new List<MenuSelection>();
        for (int i = 0; i < faces.Length; i++)
        {
            // 1.8 is half the cube's 3.6 size, so each face sits on the cube's surface.
            GameObject face = Obj(faces[i] + "Face", cubeGo.transform, normals[i] * 1.8f);
            // The face's local up points out of the cube. The forward hint cannot be parallel to
            // that normal, so Top and Bottom use forward and the four side faces use up.
            face.transform.localRotation = Quaternion.LookRotation(i == 0 || i == 5 ? Vector3.forward : Vector3.up, normals[i]);
            // Only face 0 gets a ShopSelection, and the cast below depends on that index.
            MenuSelection selection = i == 0 ? Add<ShopSelection>(face) : Add<MenuSelection>(face);
            Set(selection, "sceneNames", scenes[i]);
            // The title sits 0.3 out from the face along its outward normal.
            Add<TextMeshPro>(Obj(faces[i] + "Title", face.transform, Vector3.up * 0.3f)).text = faces[i];
            selections.Add(selection);
        }
        ShopSelection shop = (ShopSelection)selections[0];
        shop.shopCameraPosition = Obj("ShopCamera", shop.transform, Vector3.up * 6).transform;
        // A 90 degree turn about x points the shop camera's forward down its local up axis,
        // looking straight at the shop face from 6 units out.
        shop.shopCameraPosition.localRotation = Quaternion.Euler(90, 0, 0);
        shop.weaponSlotsParent = Obj("ShopWeapons", shop.transform, Vector3.up * 0.15f).transform;
        int slot = 0;
        foreach (string weapon in LibraryWeapons())
        {
            // Weapons fill two rows of four. Slots 0 to 3 sit at z -1.45 with x -1.35, -0.45, 0.45
            // and 1.35, and slots 4 to 7 repeat those x values at z 1.45.
            Vector3 at = new Vector3(slot % 4 * 0.9f - 1.35f, 0, slot < 4 ? -1.45f : 1.45f);
            Add<ShopWeapon>(Box(weapon, shop.weaponSlotsParent, at, new Vector3(0.6f, 0.2f, 0.4f), null, Color.yellow));
            slot++;
        }

        MenuSelector menuSelector = Add<MenuSelector>(cubeGo);
        menuSelector.cameraController = mover;
        // MenuSelector's ring as right swipes bring it up: Shop (top), Tutorial (left), NewRun (bottom),
        // Survival (right); up and down swipes bring Camp (front) and Versus (back) up
        menuSelector.selections = new[] { selections[0], selections[4], selections[5], selections[2] };

        PartyManager party = Add<PartyManager>(Obj("Party"));
        // Four slots on the cube's top at the corners (±0.7, 1.8, ±0.7): slot 1 at (-0.7, 1.8,
        // -0.7) and slot 4 at (0.7, 1.8, 0.7). They are parented to the cube, so they turn with
        // it.
        party.campFireSlots = new Transform[4];
        for (int i = 0; i < 4; i++)
            party.campFireSlots[i] = Obj("CampSlot" + (i + 1), cubeGo.transform, new Vector3(i % 2 == 0 ? -0.7f : 0.7f, 1.8f, i < 2 ? -0.7f : 0.7f)).transform;
        party.fighterPrefab = Hero<Unit_Knight>("Knight", 6, 2, 30);
        party.scoutPrefab = Hero<Unit_Scout>("Scout", 5, 2, 24);
        party.magePrefab = Hero<Unit_Mage>("Mage", 7, 3, 20);
        party.archerPrefab = Hero<Unit_Archer>("Archer", 6, 2, 22);

        // One camp panel is shared by the menu cube and the campfire's Rest and Continue buttons.
        CanvasGroup campUi = Group("CampUI", null, 0);
        menuCube.menu_ui = campUi;
        Campfire campfire = Add<Campfire>(Obj("Campfire"));
        campfire.restButton = Btn("Rest", campUi.transform, campfire.Rest);
        campfire.proceedButton = Btn("Continue", campUi.transform, campfire.Continue);

        // The shop's speech bubble holds the item name, price and text labels, plus Buy, Close and
        // Exit buttons bound to the bubble itself.
        ShopDescription bubble = Add<ShopDescription>(UI("SpeechBubble", null).gameObject);
        bubble.nameText = Label("ShopItemName", bubble.transform);
        bubble.value = Label("ShopItemPrice", bubble.transform);
        bubble.description = Label("ShopItemText", bubble.transform);
        bubble.buy = Btn("Buy", bubble.transform, bubble.Buy);
        Btn("CloseBubble", bubble.transform, bubble.HideSpeechBubble);
        Btn("ExitShop", bubble.transform, bubble.Exit);
    }

    /// <summary>The party's panels: a hero's gear and attack pattern, the party's bag, gold, icons and the item cursor.</summary>
    static void Inventory()
    {
        RectTransform root = UI("InventoryUI", null);
        PartyInventory inventory = Add<PartyInventory>(Obj("PartyInventory"));
        inventory.unitInventoryMenu = UI("HeroPanel", root);
        inventory.characterName = Label("HeroName", inventory.unitInventoryMenu);
        inventory.characterJob = Label("HeroJob", inventory.unitInventoryMenu);
        AttackDisplay display = Add<AttackDisplay>(UI("AttackPattern", inventory.unitInventoryMenu).gameObject);
        // A 3 by 3 grid with cells named by row then column, 20 apart. Cell i=5 is Cell12 at (40,
        // -20), since -5/3 truncates to -1.
        for (int i = 0; i < 9; i++) Img("Cell" + (i / 3) + (i % 3), display.transform, i % 3 * 20, -i / 3 * 20);
        display.attackDescription = Label("AttackText", inventory.unitInventoryMenu);
        inventory.attackDisplay = display;
        EquipSlotUI("Weapon", EquipSlot.EquipType.Weapon, inventory.unitInventoryMenu);
        EquipSlotUI("Armor", EquipSlot.EquipType.Armor, inventory.unitInventoryMenu);
        EquipSlotUI("Accessory", EquipSlot.EquipType.Accessory, inventory.unitInventoryMenu);

        inventory.partyInventoryMenu = UI("BagPanel", root);
        inventory.partyItemGrid = UI("BagGrid", inventory.partyInventoryMenu);
        for (int i = 1; i <= 8; i++)
        {
            // Eight bag slots, each with its own icon image, under the grid the inventory was
            // given.
            ItemSlot bag = Add<ItemSlot>(UI("Bag" + i, inventory.partyItemGrid).gameObject);
            bag.equipmentSprite = Img("Bag" + i + "Icon", bag.transform);
        }
        inventory.goldCount = Label("Gold", root, "0");
        // Three GoldRise labels sit under the gold count and start inactive.
        for (int i = 1; i <= 3; i++) Label("GoldRise" + i, inventory.goldCount.transform).gameObject.SetActive(false);
        Btn("Bag", root, inventory.TogglePartyInventory);

        Add<PartyIcons>(UI("PartyIcons", root).gameObject).unitIconPrefab = UnitIconPrefab();
        ItemCursor cursor = Add<ItemCursor>(UI("ItemCursor", root).gameObject);
        cursor.background = Img("TooltipBackground", cursor.transform);
        cursor.icon = Img("HeldItem", cursor.transform);
        cursor.nameText = Label("TooltipName", cursor.transform);
        cursor.descriptionText = Label("TooltipText", cursor.transform);
    }

    static void EquipSlotUI(string name, EquipSlot.EquipType type, Transform panel)
    {
        // The slot's type decides which piece of gear it shows. The upgrade button gets a
        // CanvasGroup and an UpgradeButton whose cost label is the button's child.
        EquipSlot slot = Add<EquipSlot>(UI(name, panel).gameObject);
        slot.equipType = type;
        slot.equipmentSprite = Img(name + "Icon", slot.transform);
        slot.equipName = Label(name + "Name", slot.transform);
        slot.equipDescription = Label(name + "Stats", slot.transform);
        slot.upgradeButton = Btn("Upgrade" + name, slot.transform, slot.Upgrade);
        slot.upgradeButton.gameObject.AddComponent<CanvasGroup>();
        Add<UpgradeButton>(slot.upgradeButton.gameObject).upgradeCost = Label("Upgrade" + name + "Cost", slot.upgradeButton.transform);
    }

    /// <summary>The turn banner TurnManager fades in and out: an image with its text as child.</summary>
    static Image Banner(Transform parent)
    {
        Image banner = Img("TurnBanner", parent);
        // Image and text both start at alpha zero, so the banner is invisible until faded in.
        banner.color = new Color(0, 0, 0, 0);
        Label("TurnBannerText", banner.transform).color = new Color(1, 1, 1, 0);
        return banner;
    }

    static TurnManager Turns(TurnManager.GameMode mode, Transform hud)
    {
        // Survival, Versus and Tutorial each build one TurnManager through this helper with the
        // same banner, encounter panel and dungeon panel layout. Each starts with an empty npc
        // list.
        TurnManager turns = Add<TurnManager>(Obj("TurnManager"));
        turns.mode = mode;
        turns.nextTurnMessage = Banner(hud);
        turns.encounter_ui = Group("EncounterUI", hud);
        turns.dungeon_ui = Group("DungeonUI", hud, 0);
        turns.npcs = new List<Unit>();
        return turns;
    }

    /// <summary>
    /// The encounter layer of a run (and survival mode): its TurnManager and end-turn button, the
    /// spawn timeline, the floor-complete panel and the game-over panel.
    /// </summary>
    static void Survival()
    {
        RectTransform hud = UI("SurvivalUI", null);
        TurnManager turns = Turns(TurnManager.GameMode.Encounter, hud);
        // End Turn calls the manager's attack handling directly, the same path the combat guide
        // describes.
        Btn("EndTurn", turns.encounter_ui.transform, turns._HandleAttacks);
        Label("MapHint", turns.dungeon_ui.transform, "Dungeon map");

        SurvivalManager survival = Add<SurvivalManager>(Obj("SurvivalManager"));
        RectTransform timeline = UI("Timeline", hud);
        Label("TurnNumber", timeline, "1");
        survival.tickParent = UI("Ticks", timeline);
        // Eight 15 by 15 ticks, 45 apart, under the timeline.
        for (int i = 0; i < 8; i++) Img("Tick" + (i + 1), survival.tickParent, i * 45).GetComponent<RectTransform>().sizeDelta = new Vector2(15, 15);
        survival.itemIcon = new Sprite { name = "ItemIcon" };
        survival.enemyIcon = new Sprite { name = "EnemyIcon" };
        survival.potionItem = Potion();
        survival.coinsPrefab = CoinPilePrefab("Coins");
        // Each entry's second number is its minimumFloor and its third its rarity. Slime, for
        // example, has 1 and 1, and Beholder 4 and 4.
        survival.spawnLibrary = new[]
        {
            Spawnable(Enemy<Unit_Slime>("Slime", 3, 1, 16), 1, 1),
            Spawnable(Enemy<Unit_Shade>("Shade", 4, 2, 12), 1, 1),
            Spawnable(Enemy<Unit_Pusher>("Pusher", 4, 1, 18), 1, 2),
            Spawnable(Enemy<Unit_Shield>("Shield", 3, 1, 22), 2, 2),
            Spawnable(Enemy<Unit_Burrower>("Burrower", 4, 1, 16), 2, 3),
            Spawnable(Enemy<Unit_Manipulator>("Manipulator", 3, 1, 14), 3, 3),
            Spawnable(Enemy<Unit_Beholder>("Beholder", 5, 2, 20), 4, 4),
        };
        survival.completeGroup = Group("FloorComplete", hud, 0);
        Label("FloorCompleteText", survival.completeGroup.transform, "Floor cleared!");
        Btn("NextFloor", survival.completeGroup.transform, survival.NextFloor);

        GameOver gameOver = Add<GameOver>(Obj("GameOver"));
        gameOver.gameOverPanel = UI("GameOverPanel", hud).gameObject;
        Transform panel = gameOver.gameOverPanel.transform;
        Label("GameOverTitle", panel, "Game Over");
        gameOver.currentTurns = Label("TurnsReached", panel);
        gameOver.currentKills = Label("EnemiesSlain", panel);
        gameOver.turnsText = Label("MostTurns", panel);
        gameOver.killsText = Label("MostKills", panel);
        // Restart and Exit call TurnManager methods, not GameOver's. GameOver is only given the
        // panel and its four labels.
        Btn("Restart", panel, turns.RestartSurvival);
        Btn("ExitToMenu", panel, turns.ExitToMenu);
    }

    static SurvivalManager.SpawnableEnemy Spawnable(GameObject prefab, int minimumFloor, int rarity)
    {
        return new SurvivalManager.SpawnableEnemy { enemyPrefab = prefab, minimumFloor = minimumFloor, rarity = rarity };
    }

    /// <summary>Two players with two heroes each on the shared board.</summary>
    static void Versus()
    {
        RectTransform hud = UI("VersusUI", null);
        TurnManager turns = Turns(TurnManager.GameMode.Versus, hud);
        turns.turnCount = Label("Round", hud);
        turns.playerName = Label("Player", hud);
        turns.actionsLeft = Label("Actions", hud, "Actions 2/2");
        // The four heroes differ by their last two arguments: knights (0,0) and (1,2), archers
        // (0,2) and (1,0).
        Scene<Unit_Knight>("Knight", 6, 2, 30, 0, 0);
        Scene<Unit_Archer>("Archer", 6, 2, 22, 0, 2);
        Scene<Unit_Knight>("Knight", 6, 2, 30, 1, 2);
        Scene<Unit_Archer>("Archer", 6, 2, 22, 1, 0);
    }

    /// <summary>The seven tutorial steps with their hint images, one hero, and the enemy step 4 brings.</summary>
    static void Tutorial()
    {
        RectTransform hud = UI("TutorialUI", null);
        Turns(TurnManager.GameMode.Tutorial, hud);
        TutorialManager tutorial = Add<TutorialManager>(Obj("Tutorial"));
        CanvasGroup message = Group("TutorialMessage", tutorial.transform, 0);
        // The message is made clickable and raycast-blocking. The Button added below then hides it
        // when it is tapped.
        message.interactable = message.blocksRaycasts = true;
        message.gameObject.AddComponent<Text>();
        message.gameObject.AddComponent<Button>().onClick.AddListener(tutorial.HideMessage);
        tutorial.enemyPrefab = Enemy<Unit_Shade>("Shade", 4, 2, 12);
        // The array is sized from tutorialSteps, which must already hold at least four entries.
        // Only entries 1 to 3 are filled and the rest stay null. Index 1 is the step
        // CameraMovement advances on a camera turn.
        tutorial.tutorialSprites = new Image[tutorial.tutorialSteps.Length];
        tutorial.tutorialSprites[1] = Img("SwipeHint", hud);
        tutorial.tutorialSprites[2] = Img("ArrowsHint", hud);
        Img("ArrowsHintFinger", tutorial.tutorialSprites[2].transform);
        tutorial.tutorialSprites[3] = Img("TapHint", hud);
        Scene<Unit_Knight>("Knight", 6, 2, 30, 0, 1);
    }
}
