/*
 * A shop entry that exposes its Weapon as Equipment; ShopSelection fills the weapon field when it
 * restocks.
 */
using UnityEngine;

public class ShopWeapon : ShopItem
{
	public Weapon weapon;

    Equipment Equipment
    {
        get
        {
            return weapon;
        }
        set
        {
            weapon = value as Weapon;
        }
    }

    public override Equipment GetEquipment()
    {
        return weapon;
    }
}
