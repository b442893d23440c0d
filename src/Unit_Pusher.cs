/*
 * Defines an enemy whose unnamed weapon carries the Forceful trait. It attacks the nearest tile in
 * each of the four directions of its assigned tile, and movement uses the base Unit.
 */
using System.Collections.Generic;
using Manager;
using UnityEngine;

public class Unit_Pusher : Unit
{
    protected override void EquipStarterKit()
    {
        inventory.weapon = new Weapon(  "",
                                        "", 
                                        attack,
                                        variance); 

        inventory.armor = new Armor("", "", health);

        // The trait array is replaced after the weapon is built, so Forceful is its only trait.
        inventory.weapon.traits = new Trait.WeaponTrait[] {new Trait.WeaponTrait.Forceful()};
    }

    public override string GetJobTitle()
    {
        return "Pusher";
    }

    public override Transform[] GetMovementOptions()
    {
        return base.GetMovementOptions();
    }

    public override Transform[] GetAttackOptions()
    {
        List<Transform> list = new List<Transform>();
        RaycastHit hit;
        // Each ray returns the nearest tile along ±forward or ±right within 50 units, giving up to
        // four options.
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
