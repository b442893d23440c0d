/*
 * Defines the knight party job. Its starter kit names a sword and breastplate built from the
 * unit's attack, variance and health, and sets a plus-shaped range grid and description. Attacks
 * reach the nearest tile in each of the four tile directions; movement uses the base Unit.
 */
using System.Collections.Generic;
using Manager;
using UnityEngine;

public class Unit_Knight : Unit
{

    protected override void EquipStarterKit()
    {
        unitType = PartyManager.Job.Fighter;

        inventory.weapon = new Weapon(  "Iron Sword", 
                                        "Sharp and pointy", 
                                        attack,
                                        variance); 

        inventory.armor = new Armor("Breastplate", "Keeps the hurty bits out", health);

        // The 2 sits in the centre and the 1s at the four orthogonal neighbours, matching the four
        // rays below.
        attackRange = new int[,]{ { 0, 1, 0 },
                                   { 1, 2, 1 },
                                   { 0, 1, 0 } };

        attackDescription = "The Knight is a straightforward fighter, only hitting adjacent characters. Their heavy armor, however, protects from a percentage of damage taken.";
    }

    public override string GetJobTitle()
    {
        return "Knight";
    }

    public override Transform[] GetMovementOptions()
    {
        return base.GetMovementOptions();
    }

    public override Transform[] GetAttackOptions()
    {
        List<Transform> list = new List<Transform>();
        RaycastHit hit;
        // Each ray returns the nearest tile along ±forward or ±right of the assigned tile within
        // 50 units. A direction with no tile adds nothing, so edge tiles get fewer options.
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
