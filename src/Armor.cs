using System;

[Serializable]
public class Armor : Equipment
{
    public int health;
    public int enchant;
    public Trait.ArmorTrait[] traits = new Trait.ArmorTrait[0];

    // health before enchantment, kept so recalculating does not stack; -1 until first taken
    int baseHealth = -1;

    public Armor(string name, string description, int health)
    {
        this.name = name;
        this.description = description;
        this.health = health;
    }

    /// <summary> Each enchant adds 5 health to the base health. </summary>
    public void CalculateEnchantVals()
    {
        if (baseHealth < 0)
        {
            baseHealth = health;
        }
        health = baseHealth + enchant * 5;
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
