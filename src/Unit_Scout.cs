/*
 * Defines the scout party job. Its starter kit names daggers and a cloak from the unit's stats,
 * and sets a plus-shaped grid and description. Attack options join the four orthogonal neighbours
 * found by raycasts with sibling tiles under the same parent that have nothing above them.
 * NearbyUnits returns the base result.
 */
using System.Collections.Generic;
using UnityEngine;

public class Unit_Scout : Unit
{

    protected override void EquipStarterKit()
    {
        unitType = Manager.PartyManager.Job.Scout;

        inventory.weapon = new Weapon(  "Iron Daggers", 
                                        "Useful for stabbing", 
                                        attack,
                                        variance); 

        inventory.armor = new Armor("Hooded Cloak", "Shoddy leather armor", health);

        attackRange = new int[,]{ { 0, 1, 0 },
                                   { 1, 2, 1 },
                                   { 0, 1, 0 } };

        attackDescription = "The Scout attacks their foes from clever angles. They can target enemies around corners of the cube in addition to their adjacent attacks.";
    }

    public override string GetJobTitle()
    {
        return "Scout";
    }

    public override Transform[] GetMovementOptions()
    {
        return base.GetMovementOptions();
    }

    public override Transform[] GetAttackOptions()
    {
        List<Transform> list = new List<Transform>();
        RaycastHit hit;
        // The four rays give the nearest tile in each tile direction within 50 units.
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

        List<Transform> tempList = new List<Transform>();
        // Add all tiles except for the ones without tile scripts and on the top
        for(int i = 0; i < assignedTile.parent.childCount; i ++)
        {
            Transform trans = assignedTile.parent.GetChild(i);
            // The check above uses the unit's own up axis, not the sibling tile's. A tile counts
            // as uncovered when no tile lies within 50 units above it.
            if(trans.GetComponent<RubricTile>() != null && trans != assignedTile && !Physics.Raycast(trans.position, transform.up, 50f, tileMask))
            {
                tempList.Add(trans);
            }
        }

        // Sibling tiles are appended without deduplication, so a neighbour found by a ray can
        // appear twice.
        list.AddRange(tempList.ToArray());

        return list.ToArray();
    }

    protected override Unit[] NearbyUnits()
    {
        // The returned array holds exactly the base NearbyUnits result.
        List<Unit> tempList = new List<Unit>(base.NearbyUnits());
       
        foreach(RubricTile tile in side.tiles)
        {
            List<Transform> tileList = new List<Transform>();
            for(int i = 0; i < tile.transform.parent.childCount; i ++)
            {
                Transform trans = tile.transform.parent.GetChild(i);
                if(trans == tile.transform)
                    continue;
                if(trans.GetComponent<RubricTile>() != null && trans != assignedTile && !Physics.Raycast(trans.position, transform.up, 50f, tileMask))
                {
                    tileList.Add(trans);
                }
            }
        }
        return tempList.ToArray();
    }
}
