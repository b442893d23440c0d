using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Manager;
using TMPro;

/// <summary>
/// Runs the player's typed commands on the loaded scenes and prints what a player would see.
/// </summary>
public static class Host
{
    const string Help = "commands: click tap drag swipe press release hover key wait show quit";
    static readonly Regex TileName = new Regex("^T[0-9]+$");
    static GameObject hovered;

    /// <summary>Runs one command line and returns what it prints (empty when nothing).</summary>
    public static string Do(string line)
    {
        // At most two parts, so a name after the command keeps its spaces; a blank line yields no
        // parts and prints nothing.
        string[] parts = line.Trim().Split(new[] { ' ' }, 2, StringSplitOptions.RemoveEmptyEntries);
        if (parts.Length == 0) return "";
        string arg = parts.Length > 1 ? parts[1].Trim() : "";
        // Only errors logged after this count are reported, so errors from earlier commands are
        // not printed again.
        int errors = Engine.Errors.Count;
        string output = Run(parts[0].ToLowerInvariant(), arg);
        // Script exceptions are caught per call as Unity does; the host names the new ones.
        IEnumerable<string> failed = Engine.Errors.Skip(errors).Select(e => "script error: " + e.GetType().Name + ": " + e.Message).Distinct();
        // Empty pieces are dropped, so a silent command with no new errors returns "" and not a
        // blank line.
        return string.Join("\n", new[] { output }.Concat(failed).Where(x => x.Length > 0));
    }

    static string Run(string command, string arg)
    {
        try
        {
            switch (command)
            {
                case "click": return Click(arg);
                case "tap": return Tap(arg);
                case "drag": return Drag(arg);
                case "swipe": return Swipe(arg);
                case "press": return Pointer(arg, true, false);
                case "release": return Pointer(arg, false, true);
                case "hover": return Pointer(arg, false, false);
                case "key": return Key(arg);
                case "wait":
                    // Invariant culture, so "wait 2.5" reads the same under any locale; a missing
                    // or non-numeric argument gives the usage text instead.
                    if (!float.TryParse(arg, NumberStyles.Float, CultureInfo.InvariantCulture, out float s)) return "wait takes seconds, e.g. wait 2";
                    Engine.Run(s);
                    return "";
                case "show": return Show();
                case "quit": Engine.Quit(); return "bye";
                default: return "unknown command '" + command + "'; " + Help;
            }
        }
        catch (Exception e)
        {
            // Any exception a command throws becomes one output line, so the host keeps taking
            // commands.
            return "error: " + e.GetType().Name + ": " + e.Message;
        }
    }

    #region Names
    static IEnumerable<T> All<T>() where T : Component
    {
        // Objects without a T are skipped, and so are destroyed components, since Unity's null
        // comparison treats them as null.
        return Engine.Objects.Select(o => o.GetComponent<T>()).Where(c => c != null);
    }

    /// <summary>Gives tiles ("T1"...) and party icons ("Icon1"...) their short names once they are set up.</summary>
    static void NameThings()
    {
        // A tile counts once its highlight is assigned and it is not queued for deletion; with no
        // CubeManager, no tile is named.
        List<RubricTile> tiles = All<RubricTile>().Where(t => t.highlight != null && CubeManager.instance != null && !CubeManager.instance.tilesToDelete.Contains(t)).ToList();
        // Numbering continues past the highest live "T" number, so existing names never change.
        // With T1 to T9 alive the next new tile is T10; with none it is T1.
        int next = tiles.Where(t => TileName.IsMatch(t.name)).Select(t => int.Parse(t.name.Substring(1))).DefaultIfEmpty(0).Max() + 1;
        // New tiles are numbered face by face, and on each face top row first, then left to right.
        foreach (RubricTile t in tiles.Where(t => !TileName.IsMatch(t.name)).OrderBy(t => Face(t.transform)).ThenBy(t => -Row(t.transform)).ThenBy(t => Col(t.transform)))
            t.name = "T" + next++;
        foreach (UnitIcon icon in All<UnitIcon>())
            icon.name = "Icon" + (icon.index + 1);
    }

    /// <summary>Each live unit's name as commands take it: its full name, numbered when several share one.</summary>
    static Dictionary<Unit, string> UnitNames()
    {
        Dictionary<Unit, string> names = new Dictionary<Unit, string>();
        Dictionary<string, int> seen = new Dictionary<string, int>();
        // Ordering by the absolute instance id keeps the same order on every call while the same
        // units live, so "#2" keeps pointing at the same unit.
        foreach (Unit u in All<Unit>().Where(u => u.enabled).OrderBy(u => u.GetInstanceID() < 0 ? -u.GetInstanceID() : u.GetInstanceID()))
        {
            string n = u.GetFullName();
            if (string.IsNullOrWhiteSpace(n)) n = u.GetJobTitle();
            if (string.IsNullOrWhiteSpace(n)) n = u.name.Replace("(Clone)", "");
            // The first unit with a name keeps it bare and later ones get a count: two "Slime"
            // units become "Slime" and "Slime#2".
            seen[n] = seen.TryGetValue(n, out int k) ? k + 1 : 1;
            names[u] = seen[n] == 1 ? n : n + "#" + seen[n];
        }
        return names;
    }

    /// <summary>The object a command names: a unit by its name, else an object by its name (active ones first).</summary>
    static GameObject Find(string name)
    {
        // Names are refreshed first, so tiles set up since the last command can already be found
        // as "T" names.
        NameThings();
        foreach (KeyValuePair<Unit, string> u in UnitNames())
            if (string.Equals(u.Value, name, StringComparison.OrdinalIgnoreCase)) return u.Key.gameObject;
        // Unit names win. After them an exact-case object match beats a case-insensitive one, and
        // in each case active objects come first.
        return Engine.Objects.Where(o => o.name == name).OrderBy(o => o.activeInHierarchy ? 0 : 1).FirstOrDefault()
            ?? Engine.Objects.Where(o => string.Equals(o.name, name, StringComparison.OrdinalIgnoreCase)).OrderBy(o => o.activeInHierarchy ? 0 : 1).FirstOrDefault();
    }
    #endregion

    #region Input
    /// <summary>A button takes a click when it is active, interactable and no canvas group above it blocks the pointer.</summary>
    static bool Clickable(Button b)
    {
        if (!b.gameObject.activeInHierarchy || !b.enabled || !b.IsInteractable()) return false;
        for (Transform t = b.transform; t != null; t = t.parent)
        {
            CanvasGroup g = t.GetComponent<CanvasGroup>();
            // A disabled canvas group does not block. A zero x or y scale on any ancestor hides
            // the button.
            if ((g != null && g.enabled && !g.blocksRaycasts) || t.localScale.x == 0 || t.localScale.y == 0) return false;
        }
        return true;
    }

    static string Click(string name)
    {
        NameThings();
        // Every same-named button is collected, so an inactive duplicate does not hide a clickable
        // one.
        List<Button> buttons = Engine.Objects.Where(o => string.Equals(o.name, name, StringComparison.OrdinalIgnoreCase)).Select(o => o.GetComponent<Button>()).Where(b => b != null).ToList();
        if (buttons.Count == 0) return "no button named '" + name + "'";
        Button button = buttons.FirstOrDefault(Clickable);
        if (button == null) return "'" + name + "' cannot be clicked now";
        button.onClick.Invoke();
        // One frame runs, so the click's effects are in place before the next command.
        Engine.Frame();
        return "";
    }

    /// <summary>
    /// A screen point over the object's collider where a tap reaches it (or what stands on it), trying
    /// its centre first and then towards its corners.
    /// </summary>
    static bool ScreenPoint(GameObject go, out Vector3 point)
    {
        point = Vector3.zero;
        Collider col = go.GetComponent<Collider>() ?? go.GetComponentInChildren<Collider>();
        Camera cam = Camera.main;
        if (col == null || cam == null) return false;
        Bounds b = col.bounds;
        // Rays skip the "Ignore Raycast" layer, which holds the cube's face boxes, so those boxes
        // never catch a tap.
        int mask = ~(1 << LayerMask.NameToLayer("Ignore Raycast"));
        for (int i = 0; i < 9; i++)
        {
            // i = 0 is the centre. For i = 1 to 8 the bits of i pick the sign per axis (bit 0 x,
            // bit 1 y, bit 2 z) at 80% of the extents, so i = 5 gives (0.8, -0.8, 0.8) and i = 8
            // gives the all-negative corner.
            Vector3 corner = i == 0 ? Vector3.zero : new Vector3((i & 1) == 0 ? -0.8f : 0.8f, (i & 2) == 0 ? -0.8f : 0.8f, (i & 4) == 0 ? -0.8f : 0.8f);
            Vector3 p = cam.WorldToScreenPoint(b.center + Vector3.Scale(b.extents, corner));
            // The centre's screen point stays in the out value even when no point reaches the
            // object.
            if (i == 0) point = p;
            // z <= 0 means the point is behind the camera and cannot be tapped.
            if (p.z <= 0 || !Physics.Raycast(cam.ScreenPointToRay(p), out RaycastHit hit, 1000f, mask)) continue;
            Transform t = hit.transform;
            while (t != null && t != col.transform) t = t.parent;
            if (t != null) { point = p; return true; }
        }
        return false;
    }

    static Touch Finger(int id, Vector3 p, TouchPhase phase)
    {
        return new Touch { fingerId = id, position = new Vector2(p.x, p.y), phase = phase };
    }

    static string Tap(string name)
    {
        GameObject go = Find(name);
        if (go == null) return "nothing named '" + name + "'";
        if (!ScreenPoint(go, out Vector3 p))
            return go.GetComponent<Button>() != null ? Click(go.name) : "'" + name + "' cannot be tapped (not in view)";
        // WorldToScreenPoint puts depth in z; pointer and touch positions are 2D.
        p.z = 0;
        Input.mousePosition = p;
        // Press and release fall on separate frames, and the touches are cleared afterwards so the
        // next frame sees no finger.
        Input.SetTouches(Finger(0, p, TouchPhase.Began));
        Input.SetMouseButton(0, true);
        Engine.Frame();
        Input.SetTouches(Finger(0, p, TouchPhase.Ended));
        Input.SetMouseButton(0, false);
        Engine.Frame();
        Input.SetTouches();
        return "";
    }

    static Vector3 Direction(string word)
    {
        switch (word.ToLowerInvariant())
        {
            case "left": return Vector3.left;
            case "right": return Vector3.right;
            case "up": return Vector3.up;
            case "down": return Vector3.down;
        }
        // Any other word gives zero, which Drag takes to mean the word is a name.
        return Vector3.zero;
    }

    /// <summary>One finger from A to B (a name, or left/right/up/down for 400 pixels that way).</summary>
    static string Drag(string args)
    {
        string[] ab = args.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
        if (ab.Length != 2) return "drag takes two names, e.g. drag T5 T6, or a name and left|right|up|down";
        GameObject a = Find(ab[0]);
        if (a == null || !ScreenPoint(a, out Vector3 p0)) return "'" + ab[0] + "' is not in view";
        Vector3 p1 = p0 + Direction(ab[1]) * 400f;
        // A zero offset means the second word was not a direction, so it is looked up as a target;
        // a direction word is never read as a name.
        if (p1 == p0)
        {
            GameObject b = Find(ab[1]);
            if (b == null || !ScreenPoint(b, out p1)) return "'" + ab[1] + "' is not in view";
        }
        p0.z = p1.z = 0;
        Input.mousePosition = p0;
        Input.SetTouches(Finger(0, p0, TouchPhase.Began));
        Engine.Frame();
        // Six equal steps, so a 400-pixel drag moves about 66.7 pixels per frame and the last step
        // lands exactly on the end.
        for (int i = 1; i <= 6; i++)
        {
            Input.mousePosition = Vector3.Lerp(p0, p1, i / 6f);
            Input.SetTouches(Finger(0, Input.mousePosition, TouchPhase.Moved));
            Engine.Frame();
        }
        Input.SetTouches(Finger(0, p1, TouchPhase.Ended));
        Engine.Frame();
        Input.SetTouches();
        return "";
    }

    /// <summary>Two fingers moving together across the screen centre, then lifted.</summary>
    static string Swipe(string word)
    {
        Vector3 dir = Direction(word);
        if (dir == Vector3.zero) return "swipe takes left, right, up or down";
        // The fingers start 250 pixels behind the screen centre and travel 500, so the swipe is
        // centred on the screen.
        Vector3 c = new Vector3(Screen.width / 2f, Screen.height / 2f, 0) - dir * 250f;
        // The offset is perpendicular to the motion. For "right", (1,0) gives a gap of (0,80), so
        // the fingers run 160 pixels apart vertically.
        Vector3 gap = new Vector3(dir.y, dir.x, 0) * 80f;
        for (int i = 0; i <= 6; i++)
        {
            Vector3 p = c + dir * (500f * i / 6f);
            TouchPhase phase = i == 0 ? TouchPhase.Began : TouchPhase.Moved;
            Input.SetTouches(Finger(0, p - gap, phase), Finger(1, p + gap, phase));
            Engine.Frame();
        }
        Vector3 end = c + dir * 500f;
        Input.SetTouches(Finger(0, end - gap, TouchPhase.Ended), Finger(1, end + gap, TouchPhase.Ended));
        Engine.Frame();
        Input.SetTouches();
        return "";
    }

    /// <summary>
    /// The pointer events the scenes wired with event triggers: the pointer moves onto NAME (exit and
    /// enter), press picks up the slot's item, release lets the mouse button go over it.
    /// </summary>
    static string Pointer(string name, bool press, bool release)
    {
        // An empty name or "none" moves the pointer off everything.
        GameObject go = name.Length == 0 || name == "none" ? null : Find(name);
        if (go == null && name.Length > 0 && name != "none") return "nothing named '" + name + "'";
        // Exit and enter fire only when the target changes, so hovering the same object again
        // sends nothing.
        if (go != hovered)
        {
            if (hovered != null)
                foreach (IPointerExitHandler h in hovered.GetComponents<MonoBehaviour>().OfType<IPointerExitHandler>()) h.OnPointerExit(new PointerEventData());
            if (go != null)
                foreach (IPointerEnterHandler h in go.GetComponents<MonoBehaviour>().OfType<IPointerEnterHandler>()) h.OnPointerEnter(new PointerEventData());
            hovered = go;
        }
        // UI positions are not laid out; the pointer is kept off the board so no 3D object takes the press.
        Input.mousePosition = new Vector3(-1000, -1000, 0);
        ItemSlot slot = go != null ? go.GetComponent<ItemSlot>() : null;
        // Set even when null, so the cursor drops the slot it hovered before.
        if (ItemCursor.instance != null) ItemCursor.instance.hoveredItemSlot = slot;
        if (press)
        {
            // Pressing an empty slot returns before any frame runs, but the hover change above has
            // already happened.
            if (slot == null || slot.Equipment == null) return "'" + name + "' holds no item to pick up";
            ItemCursor.instance.Select(slot.Equipment, slot);
            Input.SetMouseButton(0, true);
        }
        if (release) Input.SetMouseButton(0, false);
        Engine.Frame();
        return "";
    }

    static string Key(string name)
    {
        // Numeric text is excluded because Enum.TryParse also accepts numbers, which would turn
        // "1" into a raw KeyCode value.
        if (Enum.TryParse(name, true, out KeyCode key) && !int.TryParse(name, out _))
        {
            // The key is held for exactly one frame.
            Input.SetKey(key, true);
            Engine.Frame();
            Input.SetKey(key, false);
        }
        else
        {
            // Anything that is not a key name is sent as a named input button.
            Input.SetButton(name, true);
            Engine.Frame();
            Input.SetButton(name, false);
        }
        return "";
    }
    #endregion

    #region Show
    /// <summary>
    /// These four arrays share one face index: 0 Top, 1 Front, 2 Right, 3 Back, 4 Left, 5 Bottom.
    /// </summary>
    static readonly string[] FaceNames = { "Top", "Front", "Right", "Back", "Left", "Bottom" };
    static readonly Vector3[] FaceNormals = { Vector3.up, Vector3.back, Vector3.right, Vector3.forward, Vector3.left, Vector3.down };
    // Per face, the axis read across a row (left to right as the camera sees it) and the axis rows go down.
    static readonly Vector3[] ColAxis = { Vector3.right, Vector3.right, Vector3.forward, Vector3.left, Vector3.back, Vector3.right };
    static readonly Vector3[] RowAxis = { Vector3.forward, Vector3.up, Vector3.up, Vector3.up, Vector3.up, Vector3.back };

    static int Face(Transform t)
    {
        // The face whose normal lies closest to the tile's up; on a tie the lower index stays.
        int best = 0;
        for (int i = 1; i < 6; i++)
            if (Vector3.Dot(t.up, FaceNormals[i]) > Vector3.Dot(t.up, FaceNormals[best])) best = i;
        return best;
    }

    /// <summary>
    /// Doubling and rounding snaps rows to half units, so 1.02 and 0.98 both give 2 and fall into
    /// one row despite float noise.
    /// </summary>
    static float Row(Transform t) { return Mathf.Round(Vector3.Dot(t.position, RowAxis[Face(t)]) * 2f); }
    /// <summary>
    /// Not rounded, because columns are only used for ordering within a row.
    /// </summary>
    static float Col(Transform t) { return Vector3.Dot(t.position, ColAxis[Face(t)]); }

    /// <summary>Seen when active, not faded out and not shrunk to nothing by a parent.</summary>
    static bool Visible(Component c, float alpha)
    {
        // Callers pass Behaviours only; the cast throws for any other component.
        if (!c.gameObject.activeInHierarchy || !((Behaviour)c).enabled) return false;
        for (Transform t = c.transform; t != null; t = t.parent)
        {
            CanvasGroup g = t.GetComponent<CanvasGroup>();
            // Group alphas multiply up the chain: an alpha of 1 under two 0.5 groups gives 0.25
            // and still counts as seen.
            if (g != null && g.enabled) alpha *= g.alpha;
            if (t.localScale.x == 0 || t.localScale.y == 0) return false;
        }
        return alpha > 0.01f;
    }

    /// <summary>A world point the main camera sees.</summary>
    static bool InView(Vector3 world)
    {
        // Without a main camera z is 0, so nothing counts as in view.
        Vector3 p = Camera.main != null ? Camera.main.WorldToScreenPoint(world) : Vector3.zero;
        return p.z > 0 && p.x >= 0 && p.x <= Screen.width && p.y >= 0 && p.y <= Screen.height;
    }

    static string OneLine(string s) { return s.Replace("\r", "").Replace("\n", " / ").Trim(); }

    static string Health(Unit u)
    {
        return u.healthBar != null ? u.healthBar.currentHealth + "/" + u.healthBar.maxHealth : "-";
    }

    static string Gear(Equipment e)
    {
        if (e == null) return "-";
        string name = string.IsNullOrEmpty(e.moniker) ? e.name : e.moniker;
        // Shows the damage range: damage 5 with variance 2 prints "3-7 dmg".
        if (e is Weapon w) return name + " " + (w.damage - w.variance) + "-" + (w.damage + w.variance) + " dmg";
        if (e is Armor a) return name + " " + a.health + " hp";
        return name;
    }

    public static string Show()
    {
        NameThings();
        Dictionary<Unit, string> names = UnitNames();
        StringBuilder sb = new StringBuilder();
        List<string> scenes = new List<string>();
        for (int i = 0; i < SceneManager.sceneCount; i++) scenes.Add(SceneManager.GetSceneAt(i).name);
        sb.Append("scenes: ").Append(string.Join(", ", scenes)).Append('\n');

        List<string> status = new List<string>();
        if (TurnManager.instance != null) status.Add("mode " + TurnManager.Mode);
        // Versus and Tutorial have no floors to report.
        if (DungeonMaster.instance != null && TurnManager.Mode != TurnManager.GameMode.Versus && TurnManager.Mode != TurnManager.GameMode.Tutorial) status.Add("floor " + DungeonMaster.instance.currentLevel + " (" + DungeonMaster.instance.floor + ")");
        if (PartyInventory.instance != null) status.Add("gold " + PartyInventory.instance.Gold);
        if (CubeManager.instance != null) status.Add("cube turns left " + TurnManager.cubeTurnsLeft + "/" + TurnManager.cubeTurns);
        if (UnityEngine.Advertisements.Advertisement.Banner.shownPlacement != null) status.Add("ad banner shown");
        sb.Append(string.Join(" | ", status)).Append('\n');

        List<KeyValuePair<Component, string>> texts = new List<KeyValuePair<Component, string>>();
        foreach (GameObject o in Engine.Objects)
        {
            Text t = o.GetComponent<Text>();
            if (t != null && t.text.Length > 0 && Visible(t, t.color.a)) texts.Add(new KeyValuePair<Component, string>(t, t.text));
            TextMeshPro m = o.GetComponent<TextMeshPro>();
            // 3D text must also be on screen; UI text is not checked against the camera.
            if (m != null && m.text.Length > 0 && Visible(m, m.color.a) && InView(m.transform.position)) texts.Add(new KeyValuePair<Component, string>(m, m.text));
        }
        foreach (KeyValuePair<Component, string> t in texts)
        {
            string name = t.Key.name;
            // A name shared by several texts gets its parent's name in front, so the lines can be
            // told apart.
            if (texts.Count(x => x.Key.name == name) > 1 && t.Key.transform.parent != null) name = t.Key.transform.parent.name + "." + name;
            sb.Append("  ").Append(name).Append(": ").Append(OneLine(t.Value)).Append('\n');
        }

        foreach (AttackDisplay d in All<AttackDisplay>().Where(d => Visible(d, 1)))
        {
            // The nine cells as the panel colours them: x reached, o the hero, . out of reach.
            IEnumerable<string> rows = Enumerable.Range(0, 3).Select(r => new string(Enumerable.Range(0, 3).Select(c =>
            {
                // Child r*3+c is cell r,c, matching the row-major cells built for the inventory
                // panel.
                Color k = d.transform.GetChild(r * 3 + c).GetComponent<Image>().color;
                // Red is tested first, so a cell that is red and strongly blue still shows as x.
                return k.g < 0.5f && k.r > 0.5f ? 'x' : k.b > 0.9f ? 'o' : '.';
            }).ToArray()));
            sb.Append("  attack pattern: ").Append(string.Join(" / ", rows)).Append('\n');
        }

        // Same-named buttons are listed once; Click picks the first clickable one.
        IEnumerable<string> buttons = Engine.Objects.Select(o => o.GetComponent<Button>()).Where(b => b != null && Clickable(b)).Select(b => b.name).Distinct();
        sb.Append("buttons: ").Append(string.Join(" ", buttons)).Append('\n');

        if (Camera.main != null && Camera.main.GetComponent<CameraMovement>() != null)
        {
            Vector3 back = -Camera.main.transform.forward;
            // Faces turned toward the camera by more than 0.2 of a full face-on view, the most
            // face-on first.
            sb.Append("camera sees: ").Append(string.Join(", ", Enumerable.Range(0, 6).Where(f => Vector3.Dot(back, FaceNormals[f]) > 0.2f).OrderByDescending(f => Vector3.Dot(back, FaceNormals[f])).Select(f => FaceNames[f]))).Append('\n');
        }
        // The board is listed only while the cube sits within one unit of the origin.
        if (CubeManager.instance != null && CubeManager.instance.transform.position.magnitude < 1f) ShowBoard(sb, names);

        List<Unit> heroes = names.Keys.Where(u => !u.isNpc && !(u is Dungeon_Pawn)).ToList();
        foreach (Unit u in heroes)
        {
            // "team N" appears only when some hero is off team 0; otherwise every hero is listed
            // as party.
            sb.Append(heroes.Any(h => h.teamIndex != 0) ? "team " + u.teamIndex + " " : "party ").Append(names[u]).Append(": ").Append(u.GetJobTitle()).Append(' ').Append(Health(u));
            if (u.inventory != null) sb.Append(" | ").Append(Gear(u.inventory.weapon)).Append(" | ").Append(Gear(u.inventory.armor));
            RubricTile tile = u.assignedTile != null ? u.assignedTile.GetComponent<RubricTile>() : null;
            // The link is checked both ways, so a unit whose tile now holds someone else is not
            // shown on it.
            if (tile != null && tile.assignedUnit == u) sb.Append(" | on ").Append(tile.name);
            if (u.takenAction) sb.Append(" | acted");
            cakeslice.Outline outline = u.GetComponentInChildren<cakeslice.Outline>();
            if (outline != null && outline.enabled) sb.Append(" | outlined");
            if (u.icon != null && u.icon.upgradeAvailable.enabled) sb.Append(" | upgrade affordable");
            if (u.icon != null && u.icon.isSmithing) sb.Append(" | smithing");
            sb.Append('\n');
        }

        // Shop items are listed only while the camera is within 0.5 units of a shop camera
        // position.
        bool atShop = Camera.main != null && All<ShopSelection>().Any(s => Vector3.Distance(s.shopCameraPosition.position, Camera.main.transform.position) < 0.5f);
        List<string> shop = All<ShopItem>().Where(i => atShop && i.gameObject.activeInHierarchy).Select(i => i.name).ToList();
        if (shop.Count > 0) sb.Append("shop items: ").Append(string.Join(", ", shop)).Append('\n');
        List<string> slots = All<ItemSlot>().Where(s => s.Equipment != null && Visible(s, 1)).Select(s => s.name + "=" + Gear(s.Equipment)).ToList();
        if (slots.Count > 0) sb.Append("items: ").Append(string.Join(", ", slots)).Append('\n');
        if (ItemCursor.instance != null && ItemCursor.instance.icon.enabled) sb.Append("holding an item\n");
        // Only the trailing newline goes, so no empty last line.
        return sb.ToString().TrimEnd('\n');
    }

    static string Name(Transform t, Dictionary<Unit, string> names)
    {
        Unit u = t.GetComponent<Unit>();
        return u != null && names.TryGetValue(u, out string n) ? n : t.name;
    }

    static void ShowBoard(StringBuilder sb, Dictionary<Unit, string> names)
    {
        // Only tiles that already have "T" names; Show names the tiles before it gets here.
        List<RubricTile> tiles = All<RubricTile>().Where(t => t.enabled && TileName.IsMatch(t.name)).ToList();
        if (tiles.Count == 0) return;
        sb.Append("board:\n");
        for (int f = 0; f < 6; f++)
        {
            // Higher row values come first, so each face is printed top row down.
            List<IGrouping<float, RubricTile>> rows = tiles.Where(t => Face(t.transform) == f).GroupBy(t => Row(t.transform)).OrderByDescending(g => g.Key).ToList();
            if (rows.Count == 0) continue;
            sb.Append("  ").Append(FaceNames[f]).Append(": ");
            sb.Append(string.Join(" / ", rows.Select(r => string.Join(" ", r.OrderBy(t => Col(t.transform)).Select(t => t.name)))));
            sb.Append('\n');
        }
        List<string> lines = All<CombatConnection>().Where(c => c.start != null && c.end != null)
            .Select(c => Name(c.start, names) + " > " + Name(c.end, names)).ToList();
        if (lines.Count > 0) sb.Append("  attack lines: ").Append(string.Join(", ", lines)).Append('\n');
        // The TileName match guarantees digits after the "T"; tiles print in number order.
        foreach (RubricTile t in tiles.OrderBy(t => int.Parse(t.name.Substring(1))))
        {
            List<string> what = new List<string>();
            if (t.assignedUnit != null)
            {
                Unit u = t.assignedUnit;
                what.Add(Name(u.transform, names) + " (team " + u.teamIndex + " " + u.GetJobTitle() + " " + Health(u) + ")");
            }
            if (t.assignedObstacle != null) what.Add(t.assignedObstacle.name.Replace("(Clone)", ""));
            if (t.coins != null) what.Add("coins " + t.coins.coinCount);
            // An item belongs to a tile when it is assigned to it or lies within 0.6 units of it.
            foreach (Item item in All<Item>().Where(i => i == t.assignedItem || Vector3.Distance(i.transform.position, t.transform.position) < 0.6f))
                what.Add(item.name.Replace("(Clone)", ""));
            Stairs door = t.GetComponentInChildren<Stairs>(true);
            // Stairs count as open when the first child of the Stairs object is active.
            if (door != null) what.Add(door.transform.childCount > 0 && door.transform.GetChild(0).gameObject.activeSelf ? "stairs open" : "door");
            if (TurnManager.Mode == TurnManager.GameMode.Dungeon && t.tileType != RubricTile.DungeonTileType.None) what.Add(t.tileType.ToString().ToLowerInvariant());
            // A highlight colour with green below 0.5 is read as a target.
            if (t.highlight != null && t.highlight.enabled) what.Add(t.highlight.material.color.g < 0.5f ? "target" : "lit");
            if (what.Count > 0) sb.Append("  ").Append(t.name).Append(' ').Append(FaceNames[Face(t.transform)]).Append(": ").Append(string.Join(", ", what)).Append('\n');
        }
    }
    #endregion
}
