using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Individual slots that hold equipment of any kind. This could be in a dungeon, character inventory, or party inventory. 
/// </summary>
public class ItemSlot : MonoBehaviour
{
    #region Variables
    public Image equipmentSprite;

    /// <summary>
    /// Negative means a party slot that writes to the shared party list; zero or more indexes a
    /// unit inventory.
    /// </summary>
    [HideInInspector]
    public int unitIndex = -1;
    private int inventoryIndex = -1;
    protected Equipment equipment;

    /// <summary>
    /// The Equipment in this slot.
    /// </summary>
    public Equipment Equipment
    {
        get { return equipment; }
        private set { equipment = value; }
    }
    #endregion //Variables

    #region MethodDefinitions
    /// <summary>
    /// Return whether an item can be assigned to a slot.
    /// </summary>
    /// <param name="item"></param>
    /// <returns></returns>
    protected virtual bool ItemAssignable(Equipment item)
    {
        // Base slots accept anything; subclasses override this to restrict what they accept.
        return true;
    }

    /// <summary>
    /// Hook for subclasses; runs after every sprite refresh, including the one at Start.
    /// </summary>
    protected virtual void OnSpriteUpdate()
    {

    }

    // Start is used to update the sprite before the first frame. 
    void Start()
    {
        UpdateSprite();
    }

    protected void UpdateSprite()
    {
        if (equipment == null)
        {
            equipmentSprite.enabled = false;
        }
        else
        {
            equipmentSprite.enabled = true;
            equipmentSprite.sprite = equipment.sprite;
        }

        // Runs on both the empty and filled paths so subclasses always see the final state.
        OnSpriteUpdate();
    }

    /// <summary>
    /// Assign a piece of equipment to a slot.
    /// </summary>
    /// <param name="item"></param>
    public bool AssignItem(Equipment item, bool detatched = false)
    {
        // Rejection leaves the slot and the inventories unchanged, and callers rely on false to
        // put the item back.
        if (!ItemAssignable(item))
        {
            return false;
        }

        if (equipment != null)
        {
            // The old item is cleared with detached false, so it is also removed from the backing
            // list before the new one goes in.
            Clear();
        }

        equipment = item;

        equipmentSprite.sprite = equipment.sprite;
        equipmentSprite.enabled = true;

        // Detached assignment only changes the display; it is used when redrawing slots from data
        // that already holds the item.
        if (!detatched)
        {
            if (unitIndex < 0)
            {
                PartyInventory.instance.partyInventory.Add(equipment);
                // Records the position just appended, assuming the item landed at the end of the
                // list.
                inventoryIndex = PartyInventory.instance.partyInventory.Count - 1;
            }
            else
            {
                PartyInventory.instance.unitInventories[unitIndex].Equip(equipment);
            }
        }

        UpdateSprite();

        return true;
    }

    /// <summary>
    /// Remove a piece of equipment from this slot.
    /// </summary>
    public void Clear(bool detatched = false)
    {
        // A detached clear changes only the slot's display and leaves the inventory lists as they
        // are.
        if (!detatched)
        {
            if (unitIndex < 0)
            {
                // List.Remove drops the first equal entry and does nothing if the item is absent
                // or null.
                PartyInventory.instance.partyInventory.Remove(equipment);
                inventoryIndex = -1;
            }
            else
            {
                PartyInventory.instance.unitInventories[unitIndex].Remove(equipment);
            }
        }
        equipment = null;
        UpdateSprite();
    }
    #endregion //MethodDefinitions
}
