using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using static Build;

/// <summary>
/// The prefabs the scripts instantiate, made once inside a scene builder (so nothing wakes while
/// they are put together) and made again after Engine.Reset destroys them.
/// </summary>
public static partial class Scenes
{
    static readonly Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();

    static GameObject Prefab(string key, Func<GameObject> make)
    {
        if (!prefabs.TryGetValue(key, out GameObject p) || p == null)
            prefabs[key] = p = Engine.Prefab(make());
        return p;
    }

    /// <summary>
    /// A cube piece (Cube layer, 1 unit) with a tile on each side, 0.58 out so the tile layer lies
    /// just outside the piece; tile up is the side's outward normal. Each tile: child 0 the face,
    /// child 1 the highlight.
    /// </summary>
    static GameObject Piece()
    {
        return Prefab("Piece", () =>
        {
            GameObject piece = Box("Piece", null, Vector3.zero, Vector3.one, "Cube");
            piece.AddComponent<Cube>();
            string[] names = { "Up", "Down", "East", "West", "North", "South" };
            Vector3[] normals = { Vector3.up, Vector3.down, Vector3.right, Vector3.left, Vector3.forward, Vector3.back };
            for (int i = 0; i < 6; i++)
            {
                GameObject tile = Box(names[i], piece.transform, normals[i] * 0.58f, new Vector3(1, 0.05f, 1), "Tile");
                tile.transform.localRotation = Quaternion.LookRotation(i < 2 ? Vector3.forward : Vector3.up, normals[i]);
                Add<RubricTile>(tile);
                Rend<MeshRenderer>(Obj("Face", tile.transform), Color.white);
                Rend<MeshRenderer>(Obj("Highlight", tile.transform, Vector3.up * 0.03f), Color.white);
            }
            return piece;
        });
    }

    /// <summary>A slice selector: a unit box on the Selector layer that CubeManager scales to its slice.</summary>
    static GameObject SelectBoxPrefab()
    {
        return Prefab("SelectBox", () =>
        {
            GameObject box = Box("SelectBox", null, Vector3.zero, Vector3.one, "Selector", Color.yellow);
            Add<SelectBox>(box);
            return box;
        });
    }

    /// <summary>
    /// The floor's exit. Its own box (Ignore Raycast, so taps reach the tile) finds the tile under
    /// it; the stairs child (hidden until the floor is cleared) has the collider a tap on the stairs hits.
    /// </summary>
    static GameObject Door()
    {
        return Prefab("Door", () =>
        {
            GameObject door = Obj("Door", null, Vector3.zero, "Ignore Raycast");
            door.AddComponent<BoxCollider>().size = new Vector3(0.8f, 0.3f, 0.8f);
            Stairs stairs = Add<Stairs>(door);
            GameObject mesh = Box("Stairs", door.transform, Vector3.up * 0.2f, new Vector3(0.8f, 0.3f, 0.8f), null, Color.black);
            Add<TapTrigger>(mesh).method = "Descend";
            stairs.stairMesh = mesh.GetComponent<MeshRenderer>();
            return door;
        });
    }

    /// <summary>An obstacle (blocks its tile) or a decoration.</summary>
    static GameObject Prop(string name, bool obstacle)
    {
        return Prefab(name, () =>
        {
            GameObject prop = Obj(name);
            Rend<MeshRenderer>(prop, obstacle ? Color.grey : Color.green);
            if (obstacle) Add<Obstacle>(prop);
            return prop;
        });
    }

    /// <summary>A pile of coins: one child renderer per coin, as many shown as the pile holds.</summary>
    static GameObject CoinPilePrefab(string name)
    {
        return Prefab(name, () =>
        {
            GameObject pile = Obj(name);
            for (int i = 0; i < 10; i++) Rend<MeshRenderer>(Obj("Coin", pile.transform, Vector3.up * (0.02f * i)), Color.yellow);
            Add<CoinPile>(pile);
            return pile;
        });
    }

    static GameObject Potion()
    {
        return Prefab("Potion", () =>
        {
            GameObject potion = Obj("Potion");
            Rend<MeshRenderer>(potion, Color.red);
            Add<Item>(potion);
            return potion;
        });
    }

    static GameObject AttackLine()
    {
        return Prefab("AttackLine", () =>
        {
            GameObject line = Obj("AttackLine");
            Rend<LineRenderer>(line, Color.red);
            Add<CombatConnection>(line);
            return line;
        });
    }

    /// <summary>
    /// A party icon: its button opens the hero's panel, child 0 is the portrait, the rest buttons
    /// choose the hero's camp activity; health as bars and text.
    /// </summary>
    static GameObject UnitIconPrefab()
    {
        return Prefab("UnitIcon", () =>
        {
            Button button = Btn("UnitIcon", null, "ToggleInventory");
            UnitIcon icon = Add<UnitIcon>(button.gameObject);
            icon.background = button.GetComponent<Image>();
            icon.icon = Img("Portrait", button.transform);
            icon.upgradeAvailable = Img("UpgradeHint", button.transform);
            icon.restActivity = Group("CampActivity", button.transform);
            Btn("Smith", icon.restActivity.transform, "SetCampActivity", true);
            Btn("Relax", icon.restActivity.transform, "SetCampActivity", false);
            icon.maxHealth = UI("MaxHealth", button.transform);
            icon.currentHealth = UI("CurrentHealth", button.transform);
            icon.healthText = Label("Health", button.transform);
            return button.gameObject;
        });
    }

    /// <summary>
    /// A unit: the Unit on the root with its body box (on the tile, below the unit's pivot, which
    /// stands 0.85 above the tile), the model with an outline, and the health bar.
    /// </summary>
    static GameObject UnitObj<T>(string name, int attack, int variance, int health, int team, bool npc) where T : Unit
    {
        GameObject go = Obj(name);
        BoxCollider body = go.AddComponent<BoxCollider>();
        body.center = Vector3.down * 0.55f;
        body.size = new Vector3(0.6f, 0.6f, 0.6f);
        GameObject model = Obj("Model", go.transform, Vector3.down * 0.55f);
        Rend<SkinnedMeshRenderer>(model, Color.white);
        model.AddComponent<cakeslice.Outline>().enabled = false;
        GameObject bar = Obj("HealthBar", go.transform, Vector3.up * 0.4f);
        Rend<MeshRenderer>(bar, Color.red).enabled = false;
        Add<HealthBar>(bar);
        T unit = Add<T>(go);
        Set(unit, "attack", attack);
        Set(unit, "variance", variance);
        Set(unit, "health", health);
        unit.teamIndex = team;
        unit.isNpc = npc;
        unit.unitIcon = new Sprite { name = name + "Icon" };
        return go;
    }

    static GameObject Hero<T>(string name, int attack, int variance, int health) where T : Unit
    {
        return Prefab("Unit_" + name, () => UnitObj<T>("Unit_" + name, attack, variance, health, 0, false));
    }

    static GameObject Enemy<T>(string name, int attack, int variance, int health) where T : Unit
    {
        return Prefab("Unit_" + name, () => UnitObj<T>("Unit_" + name, attack, variance, health, 1, true));
    }

    static GameObject Pawn()
    {
        return Prefab("PartyPawn", () => UnitObj<Dungeon_Pawn>("PartyPawn", 0, 0, 1, 0, false));
    }

    /// <summary>
    /// A hero standing in the scene over a top tile of the cube that Base builds (column 0-2, team 0
    /// on the near row, team 1 on the far row); it takes that tile when it starts.
    /// </summary>
    static void Scene<T>(string name, int attack, int variance, int health, int team, int column) where T : Unit
    {
        GameObject go = UnitObj<T>(name, attack, variance, health, team, false);
        go.transform.position = new Vector3(column * 1.2f - 1.2f, 1.78f + 0.85f, team == 0 ? -1.2f : 1.2f);
    }
}
