/*
 * Defines the mage party job. Its starter kit names a staff and robes from the unit's stats, and
 * sets a diagonal range grid and description. Attacks are found by raycasting along the four
 * diagonals of the assigned tile; movement uses the base Unit.
 */
using System.Collections.Generic;
using Manager;
using UnityEngine;

public class Unit_Mage : Unit
{
    protected override void EquipStarterKit()
    {
        unitType = PartyManager.Job.Mage;
        
        inventory.weapon = new Weapon(  "Wooden Staff", 
                                        "For channeling spells", 
                                        attack,
                                        variance); 

        inventory.armor = new Armor("Cloth Robes", "Light garb as to not hinder your spellcasting", health);

        // The 1s at the four corners around the centre 2 mark the diagonal cells.
        attackRange = new int[,]{ { 1, 0, 1 },
                                   { 0, 2, 0 },
                                   { 1, 0, 1 } };

        attackDescription = "The Mage can blast enemies with arcane might, hitting any enemies diagonal from themselves.";
    }

    public override string GetJobTitle()
    {
        return "Mage";
    }

    public override Transform[] GetMovementOptions()
    {
        return base.GetMovementOptions();
    }

    public override Transform[] GetAttackOptions()
    {
        List<Transform> list = new List<Transform>();
        RaycastHit hit;
        // Each direction is the sum of two tile axes, so the ray runs diagonally. It returns the
        // first tile hit within 50 units, which may lie beyond the neighbouring diagonal cell if
        // that cell is missing.
        if(Physics.Raycast(assignedTile.position, assignedTile.forward + assignedTile.right, out hit, 50f, tileMask))
        {
            list.Add(hit.transform);
        }
        if(Physics.Raycast(assignedTile.position, -assignedTile.forward + assignedTile.right, out hit, 50f, tileMask))
        {
            list.Add(hit.transform);
        }
        if(Physics.Raycast(assignedTile.position, -assignedTile.right - assignedTile.forward, out hit, 50f, tileMask))
        {
            list.Add(hit.transform);
        }
        if(Physics.Raycast(assignedTile.position, -assignedTile.right + assignedTile.forward, out hit, 50f, tileMask))
        {
            list.Add(hit.transform);
        }
        return list.ToArray();
    }
}
