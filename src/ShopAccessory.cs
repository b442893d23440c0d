/*
 * A shop entry that exposes its Accessory as Equipment; the private setter stores null for any
 * value that is not an Accessory.
 */
using UnityEngine;

public class ShopAccessory : ShopItem
{
	public Accessory accessory;

    Equipment Equipment
    {
        get
        {
            return accessory;
        }
        set
        {
            accessory = value as Accessory;
        }
    }

    public override Equipment GetEquipment()
    {
        return accessory;
    }
}
