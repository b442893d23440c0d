/*
 * A shop entry that exposes its Consumable as Equipment; the private setter stores null for any
 * value that is not a Consumable.
 */
using UnityEngine;

public class ShopConsumable : ShopItem
{
	public Consumable consumable;

    Equipment Equipment
    {
        get
        {
            return consumable;
        }
        set
        {
            consumable = value as Consumable;
        }
    }

    public override Equipment GetEquipment()
    {
        return consumable;
    }
}
