/*
 * Defines an enemy that rests for a turn after any turn that ends in the Attacking state. Its
 * attack options are eight fixed cells ahead of the unit's own facing. Starter gear is unnamed and
 * built from the unit's stats.
 */
using System.Collections.Generic;
using UnityEngine;

public class Unit_Beholder : Unit
{
    /// <summary>
    /// 0 means act normally this turn; 1 means the previous turn ended Attacking, so this turn only
    /// restores canAttack.
    /// </summary>
    private int attackStage;
    protected override void EquipStarterKit()
    {
        inventory.weapon = new Weapon(  "",
                                        "", 
                                        attack,
                                        variance); 

        inventory.armor = new Armor("", "", health);
    }

    protected override void TurnBehavior()
    {
        // DetermineState is checked after base.TurnBehavior, so it reflects the state after this
        // turn's actions. If it is Attacking, canAttack is switched off until the next turn resets
        // it.
        if(attackStage == 0)
        {
            base.TurnBehavior();
            if(DetermineState() == CombatState.Attacking)
            {
                attackStage = 1;
                canAttack = false;
            }
        }
        else 
        {
            canAttack = true;
            attackStage = 0;
        }
    }
 
    public override string GetJobTitle()
    {
        return "Beholder";
    }

    public override Transform[] GetMovementOptions()
    {
        return base.GetMovementOptions();
    }

    public override Transform[] GetAttackOptions()
    {
        List<Transform> list = new List<Transform>();
        List<Collider> cols = new List<Collider>();
        Vector3 positionToCheck;
        // get pos of attack range
        positionToCheck = (transform.forward + transform.right ) * CubeManager.instance.cubeSpacing;
        cols.AddRange(Physics.OverlapSphere(assignedTile.position + positionToCheck, 0.1f, tileMask));
        // get pos of attack range
        positionToCheck = (transform.forward - transform.right ) * CubeManager.instance.cubeSpacing;
        cols.AddRange(Physics.OverlapSphere(assignedTile.position + positionToCheck, 0.1f, tileMask));
        // get pos of attack range
        positionToCheck = (transform.forward ) * CubeManager.instance.cubeSpacing;
        cols.AddRange(Physics.OverlapSphere(assignedTile.position + positionToCheck, 0.1f, tileMask));
        // get pos of attack range
        positionToCheck = (transform.forward * 2 - transform.right ) * CubeManager.instance.cubeSpacing;
        cols.AddRange(Physics.OverlapSphere(assignedTile.position + positionToCheck, 0.1f, tileMask));

        // get pos of attack range
        positionToCheck = (transform.forward * 2) * CubeManager.instance.cubeSpacing;
        cols.AddRange(Physics.OverlapSphere(assignedTile.position + positionToCheck, 0.1f, tileMask));
        
        // get pos of attack range
        positionToCheck = (transform.forward * 2 + transform.right ) * CubeManager.instance.cubeSpacing;
        cols.AddRange(Physics.OverlapSphere(assignedTile.position + positionToCheck, 0.1f, tileMask));
        // get pos of attack range
        positionToCheck = (transform.forward * 2 + transform.right * 2) * CubeManager.instance.cubeSpacing;
        cols.AddRange(Physics.OverlapSphere(assignedTile.position + positionToCheck, 0.1f, tileMask));

        // get pos of attack range
        positionToCheck = (transform.forward * 2 - transform.right * 2) * CubeManager.instance.cubeSpacing;
        cols.AddRange(Physics.OverlapSphere(assignedTile.position + positionToCheck, 0.1f, tileMask));
        
        // No deduplication is done on the colliders found.
        foreach(Collider col in cols)
        {
            list.Add(col.transform);
        }
        return list.ToArray();
    }
}
