using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

/// <summary>
/// Base of every hero, enemy and the dungeon pawn: its tile, kit, health, taps, moves, attacks and
/// the NPC turn.
/// </summary>
public class Unit : MonoBehaviour
{
    public enum CombatState { Patrol, Seeking, Attacking }

    public class UnitDistance
    {
        public Unit unit;
        /// <summary>
        /// In tiles: 1 is the neighbouring tile, about 1.41 the diagonal one.
        /// </summary>
        public float distance;

        public UnitDistance(Unit unit, float distance)
        {
            this.unit = unit;
            this.distance = distance;
        }
    }

    public Transform assignedTile;
    public Inventory inventory;
    public Manager.PartyManager.Job unitType;
    public int[,] attackRange;
    public string attackDescription;
    public bool isTargetable = true;
    public int teamIndex;
    public HealthBar healthBar;
    public UnitIcon icon;
    public Sprite unitIcon;
    public bool isNpc;
    public int spawnLibraryIndex;
    public bool takenAction;

    protected LayerMask tileMask, cubeMask;
    [SerializeField] protected int attack, variance, health;
    protected bool canAttack = true;
    protected bool dead;
    protected Side side;

    private string firstName, lastName;
    /// <summary>
    /// Set by the second tap in versus and the tutorial, when the lit tiles are the attack tiles.
    /// </summary>
    private bool showingAttacks;

    /// <summary>
    /// A copy of a live unit (a split slime) keeps the inventory copied with it.
    /// </summary>
    protected void Awake()
    {
        if (inventory == null)
            inventory = new Inventory(this);
        tileMask = 1 << LayerMask.NameToLayer("Tile");
        cubeMask = 1 << LayerMask.NameToLayer("Cube");
    }

    /// <summary>
    /// A kit already given (a save's inventory, a loaded or scaled enemy's kit) is kept; the starter
    /// kit is still run for the job's type, pattern and description.
    /// </summary>
    protected void Start()
    {
        Inventory kept = inventory;
        inventory = new Inventory(this);
        EquipStarterKit();
        if (kept.weapon != null)
            inventory = kept;
        inventory.linkedUnit = this;

        SpawnHealthBar();
        if (!healthBar.initialized)
            UpdateMaxHealth();

        // Units placed by a scene or spawned without a tile stand on the tile below them.
        RaycastHit hit;
        if (assignedTile == null && Physics.Raycast(transform.position + transform.up, -transform.up, out hit, 2f, tileMask))
            FindStartPosition(hit.transform);

        if (isNpc)
            return;
        firstName = NameGenerator.FirstName();
        lastName = NameGenerator.LastName();
        if (DungeonMaster.instance != null)
            DungeonMaster.instance.party.Add(this);
        if (PartyIcons.instance != null)
            PartyIcons.instance.AddInventory(this);
    }

    protected virtual void EquipStarterKit()
    {
        inventory.weapon = new Weapon("", "", attack, variance);
        inventory.armor = new Armor("", "", health);
    }

    public void LazyStarterKit()
    {
        if (inventory.weapon == null)
            EquipStarterKit();
    }

    /// <summary>
    /// Sets the kit from the unit's own stats, so calling it again for the same level changes
    /// nothing.
    /// </summary>
    public void ScaleStatsToLevel(int level)
    {
        LazyStarterKit();
        float scale = 1f + level * 0.1f;
        inventory.weapon.damage = Mathf.RoundToInt(attack * scale);
        inventory.armor.health = Mathf.RoundToInt(health * scale);
    }

    public virtual string GetJobTitle()
    {
        return "";
    }

    public string GetFullName()
    {
        return firstName + " " + lastName;
    }

    public void SpawnHealthBar()
    {
        if (healthBar == null)
            healthBar = GetComponentInChildren<HealthBar>();
        if (healthBar == null)
        {
            GameObject bar = new GameObject("HealthBar");
            bar.transform.SetParent(transform, false);
            healthBar = bar.AddComponent<HealthBar>();
        }
    }

    /// <summary>
    /// Max health follows the armour; current health is set to it unless resetHealth is false.
    /// </summary>
    public void UpdateMaxHealth(bool resetHealth = true)
    {
        healthBar.maxHealth = inventory.armor.health;
        if (resetHealth)
            healthBar.currentHealth = healthBar.maxHealth;
        healthBar.initialized = true;
        healthBar.UpdateHealthBar();
    }

    public void Heal(int amount)
    {
        healthBar.currentHealth += amount;
        if (healthBar.currentHealth > healthBar.maxHealth)
            healthBar.currentHealth = healthBar.maxHealth;
        healthBar.UpdateHealthBar();
    }

    public void SetEmission(float emission)
    {
        foreach (Renderer rend in GetComponentsInChildren<Renderer>())
        {
            rend.material.color = new Color(emission, emission, emission);
        }
    }

    public void EnableOutline()
    {
        cakeslice.Outline outline = GetComponentInChildren<cakeslice.Outline>();
        if (outline != null)
            outline.enabled = true;
    }

    public void DisableOutline()
    {
        cakeslice.Outline outline = GetComponentInChildren<cakeslice.Outline>();
        if (outline != null)
            outline.enabled = false;
    }

    public void AssignSide(Side newSide)
    {
        side = newSide;
    }

    /// <summary>
    /// One unit a tile: the old tile is freed only while it still holds this unit.
    /// </summary>
    public void AssignTile(Transform tile)
    {
        if (assignedTile != null && assignedTile.GetComponent<RubricTile>().assignedUnit == this)
            assignedTile.GetComponent<RubricTile>().assignedUnit = null;
        assignedTile = tile;
        tile.GetComponent<RubricTile>().assignedUnit = this;
    }

    public void FindStartPosition()
    {
        FindStartPosition(CubeManager.instance.GetStartTile().transform);
    }

    public void FindStartPosition(Transform tile)
    {
        AssignTile(tile);
        // Parented to the tile so a turning slice carries the unit.
        transform.SetParent(tile, true);
        transform.position = tile.position + tile.up * 0.85f;
        transform.rotation = tile.rotation;
        foreach (Side face in FindObjectsOfType<Side>())
        {
            face.GetSide();
        }
    }

    /// <summary>
    /// A tap on a unit whose tile is lit as a target goes to that tile. Otherwise a tap on a hero of
    /// the team whose turn it is selects it and lights its moves; in versus and the tutorial a
    /// second tap lights its attack tiles instead, and the next tap lets go.
    /// </summary>
    protected void OnMouseDown()
    {
        if (assignedTile == null)
            return;
        if (assignedTile.GetComponent<RubricTile>().selected)
        {
            Selector.currentUnit.MoveToNewTile(assignedTile);
            return;
        }
        if (isNpc || dead || takenAction || teamIndex != TurnManager.currentPlayerIndex || PartyInventory.UnitInventoryOpen)
            return;

        bool again = Selector.currentUnit == this;
        bool attackTurn = again && !showingAttacks && (TurnManager.Mode == TurnManager.GameMode.Versus || TurnManager.Mode == TurnManager.GameMode.Tutorial);
        ClearSelection();
        if (again && !attackTurn)
            return;

        Selector.currentUnit = this;
        Selector.unitSelected = true;
        Selector.PlayUnitSound();
        showingAttacks = attackTurn;
        foreach (Transform tile in attackTurn ? GetAttackOptions() : GetMovementOptions())
        {
            tile.GetComponent<RubricTile>().Activate(this, attackTurn);
        }
    }

    private static void ClearSelection()
    {
        foreach (RubricTile tile in FindObjectsOfType<RubricTile>())
        {
            if (tile.selected)
                tile.Deactivate();
        }
        Selector.currentUnit = null;
        Selector.unitSelected = false;
    }

    /// <summary>
    /// Attacks the unit on the tile or moves onto it. A hero's move spends its action.
    /// </summary>
    public void MoveToNewTile(Transform tile)
    {
        ClearSelection();
        RubricTile target = tile.GetComponent<RubricTile>();
        if (target.assignedUnit != null && target.assignedUnit != this)
        {
            Attack(target.assignedUnit);
        }
        else
        {
            AssignTile(tile);
            transform.SetParent(tile, true);
            transform.rotation = tile.rotation;
            // The local end point keeps the move on the tile if its slice turns meanwhile.
            Vector3 from = transform.position;
            transform.position = tile.position + tile.up * 0.85f;
            Vector3 localEnd = transform.localPosition;
            transform.position = from;
            transform.DOLocalMove(localEnd, 0.25f);
            if (!isNpc && target.coins != null)
            {
                SpecialEffects.instance.PlayGold(tile, target.coins.coinCount);
                target.coins.PickUp();
                target.coins = null;
            }
        }

        if (isNpc)
            return;
        if (TurnManager.Mode == TurnManager.GameMode.Encounter)
        {
            takenAction = true;
            SetEmission(0.5f);
        }
        TurnManager.TakeAction();
        if (TurnManager.Mode == TurnManager.GameMode.Tutorial && TutorialManager.instance.index == 3)
            TutorialManager.instance.IncrementTutorial();
    }

    /// <summary>
    /// The tile's free neighbours, the tile itself first.
    /// </summary>
    public virtual Transform[] GetMovementOptions()
    {
        return assignedTile.GetComponent<RubricTile>().GetSorroundingTiles();
    }

    public virtual Transform[] GetAttackOptions()
    {
        return new Transform[0];
    }

    private Unit TargetOn(Transform tile)
    {
        RubricTile rubricTile = tile.GetComponent<RubricTile>();
        if (rubricTile && rubricTile.assignedUnit != null && rubricTile.assignedUnit.teamIndex != teamIndex && rubricTile.assignedUnit.isTargetable)
            return rubricTile.assignedUnit;
        return null;
    }

    public void PaintTargets()
    {
        if (assignedTile == null)
            return;
        foreach (Transform tile in GetAttackOptions())
        {
            Unit target = TargetOn(tile);
            if (target != null)
                CombatConnections.instance.AddConnection(transform, target.transform);
        }
    }

    /// <summary>
    /// Queues one attack for each enemy on the attack tiles; the face is turned to the top before
    /// each hit.
    /// </summary>
    public virtual void HandleAttack()
    {
        if (!canAttack)
            return;
        foreach (Transform tile in GetAttackOptions())
        {
            Unit target = TargetOn(tile);
            if (target == null)
                continue;
            ActionSequencer.instance.QueueAction(
                delegate
                {
                    if (this == null || dead || target == null)
                        return false;
                    side.RotateToTop(
                        delegate
                        {
                            Attack(target);
                        });
                    return true;
                },
                1
            );
        }
    }

    protected void Attack(Unit target)
    {
        int damage = inventory.weapon.damage + Random.Range(-inventory.weapon.variance, inventory.weapon.variance + 1);
        damage = target.OnTakeDamage(damage, this);
        Selector.PlayHitSound();
        target.transform.DOComplete();
        target.transform.DOShakePosition(0.33f, 0.2f, 30);
        target.healthBar.Damage(damage);
        if (target.dead || inventory.weapon.traits == null)
            return;
        foreach (Trait.WeaponTrait trait in inventory.weapon.traits)
        {
            trait.OnHit(this, target);
        }
    }

    /// <summary>
    /// Returns the damage this unit takes from a hit.
    /// </summary>
    public virtual int OnTakeDamage(int damage, Unit attacker = null)
    {
        return damage;
    }

    /// <summary>
    /// Health reached 0: the unit leaves its tile and the turn lists, and the floor, the run or the
    /// versus game may end with it.
    /// </summary>
    internal void Die()
    {
        if (dead)
            return;
        dead = true;
        assignedTile.GetComponent<RubricTile>().assignedUnit = null;
        TurnManager.NPCs.Remove(this);
        if (DungeonMaster.instance != null)
            DungeonMaster.instance.party.Remove(this);
        if (Selector.currentUnit == this)
            ClearSelection();
        if (icon != null)
            icon.DisableIcon();

        if (TurnManager.Mode == TurnManager.GameMode.Encounter && isNpc)
        {
            SurvivalManager.kills++;
            DungeonMaster.instance.SpawnGold(assignedTile);
            if (TurnManager.NPCs.Count == 0 && !Stairs.instance.unlocked)
            {
                SurvivalManager.manager.FloorComplete();
                Stairs.instance.Unlock();
            }
        }
        else if (TurnManager.Mode == TurnManager.GameMode.Encounter && DungeonMaster.instance.party.Count == 0)
        {
            GameOver.instance.EndGame();
        }
        else if (TurnManager.Mode == TurnManager.GameMode.Versus)
        {
            bool teamLeft = false;
            foreach (Unit unit in FindObjectsOfType<Unit>())
            {
                if (!unit.dead && unit.teamIndex == teamIndex)
                    teamLeft = true;
            }
            if (!teamLeft)
                TurnManager.GameOver(teamIndex);
        }
        Destroy(gameObject);
    }

    public void NpcTick(bool takeTurn)
    {
        if (takeTurn && !dead)
            TurnBehavior();
    }

    /// <summary>
    /// Attacking stays put (the hits land in the round), Seeking steps toward the closest enemy on
    /// the face, Patrol steps to a random free neighbouring tile.
    /// </summary>
    protected virtual void TurnBehavior()
    {
        CombatState state = DetermineState();
        if (state == CombatState.Seeking)
        {
            MoveToNewTile(GetBestMovementOption(GetBestSeekOption(GetAllSeekOptions())));
        }
        else if (state == CombatState.Patrol)
        {
            List<Transform> free = new List<Transform>();
            foreach (Transform tile in GetMovementOptions())
            {
                if (tile.GetComponent<RubricTile>().Assignable())
                    free.Add(tile);
            }
            if (free.Count > 0)
                MoveToNewTile(free[Random.Range(0, free.Count)]);
        }
    }

    protected CombatState DetermineState()
    {
        foreach (Transform tile in GetAttackOptions())
        {
            if (TargetOn(tile) != null)
                return CombatState.Attacking;
        }
        if (GetAllSeekOptions().Count > 0)
            return CombatState.Seeking;
        return CombatState.Patrol;
    }

    /// <summary>
    /// The units on this unit's face.
    /// </summary>
    protected virtual Unit[] NearbyUnits()
    {
        List<Unit> list = new List<Unit>();
        foreach (RubricTile tile in side.tiles)
        {
            if (tile.assignedUnit != null && tile.assignedUnit != this)
                list.Add(tile.assignedUnit);
        }
        return list.ToArray();
    }

    protected List<UnitDistance> GetAllSeekOptions()
    {
        List<UnitDistance> list = new List<UnitDistance>();
        foreach (Unit unit in NearbyUnits())
        {
            if (unit.teamIndex != teamIndex)
                list.Add(new UnitDistance(unit, Vector3.Distance(assignedTile.position, unit.assignedTile.position) / CubeManager.instance.cubeSpacing));
        }
        return list;
    }

    protected Unit GetBestSeekOption(List<UnitDistance> options)
    {
        UnitDistance best = null;
        foreach (UnitDistance option in options)
        {
            if (best == null || option.distance < best.distance)
                best = option;
        }
        return best.unit;
    }

    /// <summary>
    /// The free movement option closest to the target, or the unit's own tile when none is closer.
    /// </summary>
    protected Transform GetBestMovementOption(Unit target)
    {
        Transform best = assignedTile;
        float bestDistance = Vector3.Distance(assignedTile.position, target.assignedTile.position);
        foreach (Transform tile in GetMovementOptions())
        {
            float distance = Vector3.Distance(tile.position, target.assignedTile.position);
            if (distance < bestDistance && tile.GetComponent<RubricTile>().Assignable())
            {
                best = tile;
                bestDistance = distance;
            }
        }
        return best;
    }
}
