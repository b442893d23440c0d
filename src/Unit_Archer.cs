/*
 * Defines the archer unit. Its starter kit sets an attack-range grid, a description, the job, and
 * a named bow and armour built from the unit's attack, variance and health. Attack targets come
 * from probing the tile layer with small spheres at L-shaped offsets around the assigned tile.
 * Movement is left to the base Unit.
 */
using System.Collections.Generic;
using UnityEngine;

public class Unit_Archer : Unit
{
    protected override void EquipStarterKit()
    {
        // The 3x3 grid puts the 2 in a corner and the 1s at the two cells a knight's move away
        // from it, which matches the described L. Knight and Mage put their 2 in the centre
        // instead.
        attackRange = new int[,]{ { 2, 0, 0 },
                                   { 0, 0, 1 },
                                   { 0, 1, 0 } };

        attackDescription = "The Archer rains arrows from afar in an 'L' pattern. Two spaces forward, and one over.";

        unitType = Manager.PartyManager.Job.Archer;
        inventory.weapon = new Weapon(  "Shortbow", 
                                        "A small wooden bow", 
                                        attack,
                                        variance); 

        inventory.armor = new Armor("Ragged Leather", "Shoddy leather armor", health);
    }
    public override string GetJobTitle()
    {
        return "Archer";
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
        positionToCheck = (assignedTile.forward * 2 + assignedTile.right) * CubeManager.instance.cubeSpacing;
        // A radius of 0.1 only catches a tile collider at the probe point, and tileMask limits
        // hits to tiles. A point off the board finds nothing, so that cell simply drops out.
        cols.AddRange(Physics.OverlapSphere(assignedTile.position + positionToCheck, 0.1f, tileMask));
        cols.AddRange(Physics.OverlapSphere(assignedTile.position - positionToCheck, 0.1f, tileMask));
        // The debug lines only show in the editor for 5 seconds and have no effect on play.
        Debug.DrawLine(assignedTile.position,assignedTile.position+positionToCheck, Color.red, 5);
        Debug.DrawLine(assignedTile.position,assignedTile.position-positionToCheck, Color.red, 5);
        // get pos of attack range
        positionToCheck = (assignedTile.forward * 2 - assignedTile.right) * CubeManager.instance.cubeSpacing;
        cols.AddRange(Physics.OverlapSphere(assignedTile.position + positionToCheck, 0.1f, tileMask));
        cols.AddRange(Physics.OverlapSphere(assignedTile.position - positionToCheck, 0.1f, tileMask));
        Debug.DrawLine(assignedTile.position,assignedTile.position+positionToCheck, Color.red, 5);
        Debug.DrawLine(assignedTile.position,assignedTile.position-positionToCheck, Color.red, 5);
        // get pos of attack range
        positionToCheck = (assignedTile.forward + assignedTile.right * 2) * CubeManager.instance.cubeSpacing;
        cols.AddRange(Physics.OverlapSphere(assignedTile.position + positionToCheck, 0.1f, tileMask));
        cols.AddRange(Physics.OverlapSphere(assignedTile.position - positionToCheck, 0.1f, tileMask));

        Debug.DrawLine(assignedTile.position,assignedTile.position+positionToCheck, Color.red, 5);
        Debug.DrawLine(assignedTile.position,assignedTile.position-positionToCheck, Color.red, 5);
        // get pos of attack range
        positionToCheck = (assignedTile.forward - assignedTile.right * 2) * CubeManager.instance.cubeSpacing;
        cols.AddRange(Physics.OverlapSphere(assignedTile.position + positionToCheck, 0.1f, tileMask));
        cols.AddRange(Physics.OverlapSphere(assignedTile.position - positionToCheck, 0.1f, tileMask));
        Debug.DrawLine(assignedTile.position,assignedTile.position+positionToCheck, Color.red, 5);
        Debug.DrawLine(assignedTile.position,assignedTile.position-positionToCheck, Color.red, 5);

        // Colliders are turned into their transforms one for one. No deduplication is done, so a
        // tile hit by two probes is listed twice.
        foreach(Collider col in cols)
        {
            list.Add(col.transform);
        }
        return list.ToArray();
    }
}
