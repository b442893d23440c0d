using System;

/// <summary>
/// A unit's worn gear, one slot per kind; saved with the party.
/// </summary>
[Serializable]
public class Inventory
{
    public Weapon weapon;
    public Armor armor;
    public Accessory accessory;

    // not saved: whoever assigns a loaded inventory to a unit links it again
    [NonSerialized]
    public Unit linkedUnit;

    public Inventory(Unit unit)
    {
        linkedUnit = unit;
    }

    public void Equip(Equipment equipment)
    {
        if (equipment is Weapon)
        {
            weapon = (Weapon)equipment;
        }
        else if (equipment is Armor)
        {
            armor = (Armor)equipment;
        }
        else if (equipment is Accessory)
        {
            accessory = (Accessory)equipment;
        }
    }

    public void Remove(Equipment equipment)
    {
        if (weapon == equipment)
        {
            weapon = null;
        }
        else if (armor == equipment)
        {
            armor = null;
        }
        else if (accessory == equipment)
        {
            accessory = null;
        }
    }
}
