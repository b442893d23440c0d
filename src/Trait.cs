using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A named power on a piece of gear; Blacksmith rolls them from the TraitLibrary and lists each as
/// "-name power" in the description.
/// </summary>
[Serializable]
public class Trait
{
    public string name;
    public int power;

    /// <summary> Every trait Blacksmith can roll, by name. </summary>
    public class TraitLibrary
    {
        public Dictionary<string, WeaponTrait> weaponTraits = new Dictionary<string, WeaponTrait>
        {
            { "Forceful", new WeaponTrait.Forceful() }
        };

        public Dictionary<string, ArmorTrait> armorTraits = new Dictionary<string, ArmorTrait>
        {
            { "Regenerating", new ArmorTrait.Regenerating() }
        };
    }

    /// <summary> Acts when its weapon hits, after the damage. </summary>
    [Serializable]
    public class WeaponTrait : Trait
    {
        public virtual void OnHit(Unit attacker, Unit target)
        {
        }

        /// <summary> Pushes the target one tile on, away from the attacker, when that tile is free. </summary>
        [Serializable]
        public class Forceful : WeaponTrait
        {
            public Forceful()
            {
                name = "Forceful";
                power = 1;
            }

            public override void OnHit(Unit attacker, Unit target)
            {
                Transform tile = target.assignedTile;
                Vector3 away = tile.position - attacker.assignedTile.position;
                // rays run along the tile's own axes, as the attack patterns do; take the one
                // closest to the attacker-to-target line
                Vector3[] axes = { tile.forward, -tile.forward, tile.right, -tile.right };
                Vector3 direction = axes[0];
                foreach (Vector3 axis in axes)
                {
                    if (Vector3.Angle(axis, away) < Vector3.Angle(direction, away))
                    {
                        direction = axis;
                    }
                }
                RaycastHit hit;
                if (Physics.Raycast(tile.position, direction, out hit, 50f, 1 << LayerMask.NameToLayer("Tile")) && hit.transform.GetComponent<RubricTile>().Assignable())
                {
                    target.FindStartPosition(hit.transform);
                }
            }
        }
    }

    /// <summary> Acts on its wearer at the start of each player turn. </summary>
    [Serializable]
    public class ArmorTrait : Trait
    {
        public virtual void OnTurnBegin(Unit unit)
        {
        }

        /// <summary> Heals the wearer by its power each turn. </summary>
        [Serializable]
        public class Regenerating : ArmorTrait
        {
            public Regenerating()
            {
                name = "Regenerating";
                power = 2;
            }

            public override void OnTurnBegin(Unit unit)
            {
                unit.Heal(power);
            }
        }
    }
}
