using System;

[Serializable]
public class Weapon : Equipment
{
    public int damage;
    public int variance;
    public int enchant;
    public Trait.WeaponTrait[] traits = new Trait.WeaponTrait[0];

    // damage before enchantment, kept so recalculating does not stack; -1 until first taken
    int baseDamage = -1;

    // for JsonUtility
    public Weapon()
    {
    }

    public Weapon(string name, string description, int damage, int variance)
    {
        this.name = name;
        this.description = description;
        this.damage = damage;
        this.variance = variance;
    }

    /// <summary> Each enchant adds 2 damage to the base damage. </summary>
    public void CalculateEnchantVals()
    {
        if (baseDamage < 0)
        {
            baseDamage = damage;
        }
        damage = baseDamage + enchant * 2;
    }

    public void Upgrade()
    {
        enchant++;
        CalculateEnchantVals();
    }

    public override int CalculateUpgradeCost()
    {
        return base.CalculateUpgradeCost() * (enchant + 1);
    }
}
