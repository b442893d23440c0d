/*
 * Defines an enemy with unnamed starter gear built from the unit's stats. It attacks the nearest
 * tile in each of the four directions of its assigned tile, and movement uses the base Unit.
 */
using System.Collections.Generic;
using UnityEngine;

public class Unit_Shade : Unit
{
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
        return "Shade";
    }

    public override Transform[] GetMovementOptions()
    {
        return base.GetMovementOptions();
    }

    public override Transform[] GetAttackOptions()
    {
        List<Transform> list = new List<Transform>();
        RaycastHit hit;
        // Each ray returns the nearest tile along ±forward or ±right within 50 units. Directions
        // with no tile add nothing.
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
}
