/*
 * A UI slot for one equipment category that extends ItemSlot. ItemAssignable admits only items
 * that match equipType, and OnSpriteUpdate shows the item's name and stat line or clears them.
 * Start stores the initial sprite as a fallback. Upgrade improves the item in place, charges
 * upgradeCost and redraws.
 */
using UnityEngine;
using UnityEngine.UI;

public class EquipSlot : ItemSlot
{
    public Text equipName;
    public Text equipDescription;
    public enum EquipType { Weapon, Armor, Accessory };
    public EquipType equipType;
    private Sprite defaultSprite;
    public Button upgradeButton;
    public int upgradeCost;
    private void Start()
    {
        // Captures the inspector-set sprite, which is used whenever the slot or the item has none.
        defaultSprite = equipmentSprite.sprite;
        UpdateSprite();
    }

    public void Upgrade()
    {
        // Weapons and armor are upgraded in place. Armor also makes the unit linked at unitIndex
        // recompute its maximum health.
        if(equipType == EquipType.Weapon)
        {
            Weapon w = equipment as Weapon;
            w.Upgrade();
            equipment = w;
        }else if(equipType == EquipType.Armor)
        {
            Armor armor = equipment as Armor;
            armor.Upgrade();
            equipment = armor;
            PartyInventory.instance.unitInventories[unitIndex].linkedUnit.UpdateMaxHealth();
        }
        // Deducts the cost by passing its negative.
        PartyInventory.instance.AddGold(-upgradeCost, false);
        OnSpriteUpdate();
    }

    protected override void OnSpriteUpdate()
    {
        // An empty slot resets the sprite and both texts and stops there.
        if(equipment == null) { equipmentSprite.sprite = defaultSprite; equipName.text = ""; equipDescription.text = ""; return; }
        if(equipment.sprite == null) { equipmentSprite.sprite = defaultSprite; }
        equipName.text = equipment.name;
        equipDescription.text = GetValuesText();
    }
    private string GetValuesText()
    {
        string text = "";
        if(equipType == EquipType.Weapon)
        {
            Weapon w = equipment as Weapon;
            // Shows the damage range. For example, damage 10 with variance 2 prints "8 - 12
            // Damage".
            int min = w.damage - w.variance;
            int max = w.damage + w.variance;
            text += min + " - " + max + "  Damage";
        }else if(equipType == EquipType.Armor)
        {
            Armor a = equipment as Armor;
            text += a.health + " Health";
        }
        return text;
    }

    protected override bool ItemAssignable(Equipment item)
    {
        // The test uses the item's runtime type, so a slot accepts only the subclass that matches
        // its equipType.
        if (equipType == EquipType.Weapon && item is Weapon)
        {
            return true;
        }
        else if (equipType == EquipType.Armor && item is Armor)
        {
            return true;
        }
        else if (equipType == EquipType.Accessory && item is Accessory)
        {
            return true;
        }
        return false;
    }
}
