/*
 * Defines an enemy that burrows beside the weakest party member, hidden and untargetable, then
 * surfaces and strikes adjacent enemies. The burrowTimer field drives the cycle: Burrow sets it to
 * 1 and hides the unit, and HandleAttack at 1 calls Emerge. TurnBehavior then advances it to 2,
 * and HandleAttack at 2 resets it to 0. canAttack and isTargetable are switched off in Burrow and
 * back on in Emerge.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class Unit_Burrower : Unit
{
    private BoxCollider col;
    /// <summary>
    /// 0 = on the surface and free to act; 1 = burrowed after a successful Burrow; 2 = set by the
    /// following TurnBehavior. Only HandleAttack returns it to 0.
    /// </summary>
    private int burrowTimer;
    protected override void EquipStarterKit()
    {
        inventory.weapon = new Weapon(  "",
                                        "", 
                                        attack,
                                        variance); 

        inventory.armor = new Armor("", "", health);
    }

    public override string GetJobTitle()
    {
        return "Burrower";
    }

    protected override void TurnBehavior()
    {
        CombatState tempState = DetermineState();
        // Seek options are read once for the branch choice. The walking branch fetches them again.
        List<UnitDistance> tempList = GetAllSeekOptions();
        if(burrowTimer == 0)
        {
            // With nothing to seek, the unit burrows toward the weakest party member instead of
            // idling.
            if(tempList.Count == 0)
            {
                Burrow();
            }
            else if(tempState == CombatState.Attacking)
            {
                HandleAttack();
            }
            else if(tempState == CombatState.Seeking)
            {
                bool adjacentUnit = false;
                for(int i = 0; i < tempList.Count; i ++)
                {
                    // A distance below 1.1 counts as adjacent. For example, 1.0 qualifies and 2.0
                    // does not.
                    if(tempList[i].distance < 1.1f)
                        adjacentUnit = true;
                }
                if(adjacentUnit)
                {
                    // An adjacent unit is approached on foot. Otherwise the unit tunnels next to
                    // its burrow target.
                    MoveToNewTile(GetBestMovementOption(GetBestSeekOption(GetAllSeekOptions())));
                }
                else
                {
                    Burrow();
                }
            }
            else if(tempState == CombatState.Patrol)
            {
                Burrow();
            }
        } 
        else if(burrowTimer == 1)
        {
            burrowTimer ++;
        }
    }

    public override void HandleAttack()
    {
        // Emerge does not change the timer, so it stays 1 until the next TurnBehavior advances it.
        if(burrowTimer == 1)
        {
            Emerge();
        }
        else if(burrowTimer == 2)
        {
            burrowTimer = 0;
        }
        else
        {
            base.HandleAttack();
        }
    }

    public override Transform[] GetMovementOptions()
    {
        // No movement options while burrowed or on the surfacing turn; attack options only
        // once Emerge has let it attack again.
        if(burrowTimer > 0)
            return new Transform[0];

        RaycastHit hit;
        // Adds the first tile straight below the assigned tile (along -up, within 50 units) to the
        // base movement options.
        List<Transform> list = new List<Transform>(base.GetMovementOptions());
        if(Physics.Raycast(assignedTile.position, -assignedTile.up, out hit, 50f, tileMask))
        {
            list.Add(hit.transform);
        }
        return list.ToArray();
    }

    public override Transform[] GetAttackOptions()
    {
        // This guard blocks attacks only while burrowed with canAttack off. Emerge sets canAttack
        // first, so its own call here gets the full list.
        if(burrowTimer > 0 && !canAttack)
            return new Transform[0];

        List<Transform> list = new List<Transform>();
        RaycastHit hit;
        // Each ray returns the nearest tile in that direction within 50 units, giving at most four
        // options.
        if(Physics.Raycast(assignedTile.position, assignedTile.forward, out hit, 50f, tileMask))
        {
            list.Add(hit.transform);
        }
        if(Physics.Raycast(assignedTile.position, -assignedTile.forward, out hit, 50f, tileMask))
        {
            list.Add(hit.transform);
        }
        if(Physics.Raycast(assignedTile.position, assignedTile.right, out hit, 50f, tileMask))
        {
            list.Add(hit.transform);
        }
        if(Physics.Raycast(assignedTile.position, -assignedTile.right, out hit, 50f, tileMask))
        {
            list.Add(hit.transform);
        }
        return list.ToArray();
    }

    private void Burrow()
    {
        // The timer is set before searching for a tile and reset to 0 if none is found, so a
        // failed burrow leaves the unit on the surface.
        burrowTimer = 1;

        // The target is the party member with the least current health. TileNextToEnemy picks a
        // random free tile beside it.
        Transform position = TileNextToEnemy(GetBurrowTarget());
        if(position != null)
        {
            MoveToNewTile(position);
            canAttack = false;
            isTargetable = false;
            // Emission is set to 0.5 while burrowed and back to 1 in Emerge.
            SetEmission(.5f);
        }
        else 
        {
            burrowTimer = 0;
        }
    }

    private Unit GetBurrowTarget()
    {
        // An empty party gives null here, so TileNextToEnemy also returns null and Burrow aborts.
        List<Unit> tempList = new List<Unit>(DungeonMaster.instance.party);
        if(tempList == null || tempList.Count < 1)
            return null;

        // OrderBy is stable, so ties keep party order. For example, health 5, 3, 3 picks the first
        // unit with 3.
        tempList = tempList.OrderBy(o => o.healthBar.currentHealth).ToList();
        return tempList[0];
    }

    private Transform[] GetAdjacentTiles(Transform targetTile)
    {
        List<Transform> list = new List<Transform>();

        RaycastHit hit;
        if(Physics.Raycast(targetTile.position, targetTile.forward, out hit, 50f, tileMask))
        {
            list.Add(hit.transform);
        }
        if(Physics.Raycast(targetTile.position, -targetTile.forward, out hit, 50f, tileMask))
        {
            list.Add(hit.transform);
        }
        if(Physics.Raycast(targetTile.position, targetTile.right, out hit, 50f, tileMask))
        {
            list.Add(hit.transform);
        }
        if(Physics.Raycast(targetTile.position, -targetTile.right, out hit, 50f, tileMask))
        {
            list.Add(hit.transform);
        }

        return list.ToArray();
    }

    private Transform TileNextToEnemy(Unit enemy)
    {
        if(enemy == null)
            return null;

        List<Transform> list = new List<Transform>(GetAdjacentTiles(enemy.assignedTile));

        // The loop walks backwards so RemoveAt does not shift entries that have not been checked
        // yet. Only tiles whose Assignable() is true remain.
        for(int i = list.Count -1; i >= 0; i --)
        {
            if(!list[i].GetComponent<RubricTile>().Assignable())
                list.RemoveAt(i);
        }

        if(list == null || list.Count < 1)
            return null;

        // Integer Random.Range excludes its upper bound, so the index is 0..Count-1.
        return list[Random.Range(0, list.Count)];
    }

    private void Emerge()
    {
        canAttack = true;
        isTargetable = true;
        Transform[] attackOptions = GetAttackOptions();
        for(int i = 0; i < attackOptions.Length; i ++)
        {
            RubricTile tile = attackOptions[i].GetComponent<RubricTile>();
            // Only tiles holding a targetable unit of another team are queued for an attack.
            if(tile && tile.assignedUnit != null && tile.assignedUnit.teamIndex != teamIndex && tile.assignedUnit.isTargetable)
            {    
                // The delegate re-checks at run time that this unit and the tile's occupant still
                // exist. If either is gone it returns false without attacking. Otherwise it
                // rotates this unit's side to the top and attacks in the callback. The target is
                // read from the tile when the action runs.
                ActionSequencer.instance.QueueAction(
                    delegate{
                        if(this == null || dead || gameObject == null|| tile.assignedUnit == null)
                            return false;
                        side.RotateToTop(
                            delegate{
                                Attack(tile.assignedUnit);  
                            });  
                        return true; 
                    }, 
                    1
                );
            }

        }
        SetEmission(1);
    }
}
