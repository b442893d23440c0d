/*
 * A shop entry that exposes its Armor as Equipment; the private setter stores null for any value
 * that is not Armor.
 */
using UnityEngine;

public class ShopArmor : ShopItem
{
	public Armor armor;

    Equipment Equipment
    {
        get
        {
            return armor;
        }
        set
        {
            armor = value as Armor;
        }
    }

    public override Equipment GetEquipment()
    {
        return armor;
    }
}
