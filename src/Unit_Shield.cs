/*
 * Defines an enemy that negates damage from attackers in front of it. It attacks the nearest tile
 * in each of the four tile directions, and movement uses the base Unit.
 */
using System.Collections.Generic;
using UnityEngine;

public class Unit_Shield : Unit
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
        return "Shield";
    }

    public override int OnTakeDamage(int damage, Unit attacker = null)
    {
        // Only damage without an attacker goes through base.OnTakeDamage. With an attacker, the
        // base method is not called and the value is only returned.
        if( attacker == null)
        {
            return base.OnTakeDamage(damage);
        }

        // An attacker within 30° of the unit's facing deals 0. For example, one straight ahead
        // (0°) gets 0, while one at 45° gets the full value back.
        if( Mathf.Abs(Vector3.Angle(transform.forward, attacker.transform.position - transform.position)) < 30f)
        {
            damage = 0;
        }
        return damage;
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
