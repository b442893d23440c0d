/*
 * Defines an enemy that, before its normal turn, rotates a random party member's cube through the
 * Selector in a random direction. It attacks along the four diagonals like the mage. Starter gear
 * is unnamed and built from the unit's stats.
 */
using System.Collections.Generic;
using Manager;
using UnityEngine;

public class Unit_Manipulator : Unit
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
        return "Manipulator";
    }

    public override Transform[] GetMovementOptions()
    {
        return base.GetMovementOptions();
    }

    public override Transform[] GetAttackOptions()
    {
        List<Transform> list = new List<Transform>();
        RaycastHit hit;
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

    protected override void TurnBehavior()
    {
       // The rotation is requested before the base turn logic runs.
       TurnCube();
        base.TurnBehavior();
    }

    private void TurnCube()
    {
        Unit target = GetBestTarget();
        if(target == null)
            return;

        // The selector box is found by a small box overlap (half-extent 0.25) at the centre of the
        // target's parent Cube, limited to the "Selector" layer.
        Transform cube = target.GetComponentInParent<Cube>().transform;
        LayerMask mask = 1 << LayerMask.NameToLayer("Selector");
        Collider[] hitColliders = Physics.OverlapBox(cube.position, Vector3.one * 0.25f, Quaternion.identity, mask);
        
        // With no selector box at that point, the turn goes ahead with no rotation.
        if(hitColliders.Length < 1)
            return;

        // Only the first overlapping collider is used.
        Collider col = hitColliders[0];
        SelectBox selectBox = col.GetComponent<SelectBox>();

        if(DetermineRotateDirection(target, selectBox))
            Selector.instance.RotateRight(selectBox.transform, true);
        else
            Selector.instance.RotateLeft(selectBox.transform, true);
        
    }

    private bool DetermineRotateDirection(Unit target, SelectBox selectBox)
    {
        // Integer Random.Range(0, 2) gives 0 or 1, so true (RotateRight) and false (RotateLeft)
        // are equally likely.
        int randomRotate = Random.Range(0, 2); // rotate clockwise 50% of time

        if(randomRotate == 0)
            return true;
        else
            return false;
    }
    
    private Unit GetBestTarget()
    {
        // Any party member may be picked with equal chance, whatever its position.
        return DungeonMaster.instance.party[Random.Range(0, DungeonMaster.instance.party.Count)];   
    }

}
