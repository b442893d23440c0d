/*
 * A slime enemy unit that splits into a copy of itself once it is hit at or below half health. Its
 * attack options are the tiles found by raycasts in the four directions from its tile, while
 * movement comes unchanged from the base class. Each hit checks health first, and Split then picks
 * a random free movement tile, clones the slime there and registers the clone with
 * TurnManager.NPCs. Both slimes then shrink on screen. The split counter passes to the clone, so
 * maxSplit caps the whole family rather than each slime alone.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class Unit_Slime : Unit
{
    int splitCount;
    /// <summary>
    /// With the default of 1, a slime splits once, and so does a clone made from it.
    /// </summary>
    public int maxSplit = 1;
    protected override void EquipStarterKit()
    {
        inventory.weapon = new Weapon("", "", attack, variance);
        inventory.armor = new Armor("", "", health);
    }

    public override string GetJobTitle()
    {
        return "Slime";
    }

    public override Transform[] GetMovementOptions()
    {
        return base.GetMovementOptions();
    }

    /// <summary>
    /// Each raycast reaches up to 50 units along tileMask, so a neighbour may not be the adjacent
    /// tile, and a missing direction is simply left out.
    /// </summary>
    public override Transform[] GetAttackOptions()
    {
        List<Transform> neighbours = new List<Transform>();
        if (Physics.Raycast(assignedTile.position, assignedTile.forward, out RaycastHit hit, 50f, tileMask))
        {
            neighbours.Add(hit.transform);
        }
        if (Physics.Raycast(assignedTile.position, -assignedTile.forward, out hit, 50f, tileMask))
        {
            neighbours.Add(hit.transform);
        }
        if (Physics.Raycast(assignedTile.position, assignedTile.right, out hit, 50f, tileMask))
        {
            neighbours.Add(hit.transform);
        }
        if (Physics.Raycast(assignedTile.position, -assignedTile.right, out hit, 50f, tileMask))
        {
            neighbours.Add(hit.transform);
        }
        return neighbours.ToArray();
    }

    public override int OnTakeDamage(int damage, Unit attacker = null)
    {
        // Health is checked before base.OnTakeDamage applies the damage, so the hit that first
        // crosses half health does not split. With maxHealth 10, a hit that drops health from 6 to
        // 4 does nothing, and the next hit at 4 splits first and then takes its damage.
        if (healthBar.currentHealth <= healthBar.maxHealth * 0.5f)
        {
            Debug.Log("Breached health threshold");
            Split();
        }
        return base.OnTakeDamage(damage);
    }

    private void Split()
    {
        if (splitCount >= maxSplit)
            return;

        Debug.Log($"Split!");

        // Find nearest valid tile
        List<Transform> neighbours = new List<Transform>(GetMovementOptions());
        for (int i = neighbours.Count - 1; i >= 0; --i)
        {
            if (!neighbours[i].GetComponent<RubricTile>().Assignable())
                neighbours.RemoveAt(i);
        }

        // The counter is only raised past this point, so a slime with no free tile can still split
        // on a later hit.
        if (neighbours.Count < 1)
            return;

        ++splitCount;

        Transform nearestTile = neighbours[Random.Range(0, neighbours.Count)];

        // Instantiate and move to new tile
        GameObject copy = Instantiate(gameObject, nearestTile.position + (nearestTile.up * 0.85f), nearestTile.rotation);
        Unit_Slime copyScript = copy.GetComponent<Unit_Slime>();
        copyScript.MoveToNewTile(nearestTile);
        TurnManager.NPCs.Add(copyScript);
        // Copy hit points
        copyScript.healthBar.currentHealth = healthBar.currentHealth;
        copyScript.healthBar.UpdateHealthBar();
        // Inherit split count
        copyScript.splitCount = splitCount;

        // CHANGING SIZE VISUAL
        Transform copyVisual = copy.GetComponentInChildren<SkinnedMeshRenderer>().transform;
        Transform originalVisual = GetComponentInChildren<SkinnedMeshRenderer>().transform;
        // Change scale
        copyVisual.DOScale(copyVisual.localScale * 0.5f, 0.5f);
        // Move down to kind of scale on the floor
        copyVisual.DOLocalMove(copyVisual.localPosition - copyVisual.forward * 0.08f, 0.5f);

        originalVisual.DOScale(copyVisual.localScale * 0.5f, 0.5f);
        originalVisual.DOLocalMove(originalVisual.localPosition - originalVisual.forward * 0.08f, 0.5f);
    }
}
