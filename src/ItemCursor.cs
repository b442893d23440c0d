using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Drag-and-drop cursor for equipment; while an item is held it follows the mouse and drops into
/// the hovered slot on release.
/// </summary>
public class ItemCursor : MonoBehaviour
{
    #region Singleton

    // global access to the singleton
    public static ItemCursor instance;

    #endregion

    #region Variables

    private Equipment currentEquipment;

    public Image background;
    public Image icon;

    public Text nameText;
    public Text descriptionText;

    public ItemSlot hoveredItemSlot;

    private ItemSlot prevItemSlot;

    #endregion //Variables

    #region MethodDefinitions

    /// <summary> Set the singleton instance, hide the tooltip and clear selection</summary>
    void Start()
    {
        // set the singleton instance
        instance = this;

        // Both run at startup so the tooltip panel and drag icon begin hidden and no equipment
        // counts as held.
        HideTooltip();
        ClearSelection();
    }

    /// <summary>Move the item cursor each frame to follow the mouse position.</summary>
    void Update()
    {
        // if the user is currently clicking a piece of equipment
        if (currentEquipment != null)
        {
            // move the mouse to its position onscreen
            transform.position = Input.mousePosition;

            // if the user releases
            if (Input.GetMouseButtonUp(0))
            { 
                // and they are hovering over a slot
                if (hoveredItemSlot != null)
                    // place it in there
                    PlaceItem(hoveredItemSlot);
                else
                    // put it back where it was
                    PlaceItem(prevItemSlot);
            }
        }
    }
    

    // Hide the info text
    public void HideTooltip()
    {
        nameText.text = "";
        descriptionText.text = "";
        background.enabled = false;
    }

    /// <summary>
    /// Pick up the selected equipment and move it to this instance.
    /// </summary>
    /// <param name="equipment"></param>
    public void Select(Equipment equipment, ItemSlot itemSlot)
    {
        // The source slot is remembered so a failed or cancelled drop can return the item there,
        // and a swap can send the displaced item back to it.
        prevItemSlot = itemSlot;
        currentEquipment = equipment;
        HideTooltip();
        // Clearing without detaching also removes the item from the backing inventory list, so a
        // drop must re-add it through AssignItem.
        itemSlot.Clear(false);
        icon.sprite = equipment.sprite;
        icon.enabled = true;
    }

    /// <summary>
    /// Switch the selected equipment with the equipment in the item slot.
    /// </summary>
    /// <param name="slot"></param>
    public void PlaceItem(ItemSlot slot)
    {
        // Read before AssignItem, which clears the slot and would otherwise lose the item being
        // swapped out.
        Equipment switchTarget = slot.Equipment;
        if (slot.AssignItem(currentEquipment, false))
        {
            if (switchTarget != null)
            {
                // A swapped-out item goes to the source slot, which was emptied by Select, so the
                // two items trade places.
                prevItemSlot.AssignItem(switchTarget, false);
            }
            ShowTooltip(currentEquipment, slot);
            // clear the selection before you return 
            ClearSelection();
        }
        else
        {
            // put the item back where it came from
            prevItemSlot.AssignItem(currentEquipment, false);

            // clear the selection
            ClearSelection();
        }
    }

    /// <summary>
    /// Called on every drop outcome; once currentEquipment is null, Update stops following the
    /// mouse.
    /// </summary>
    public void ClearSelection()
    {
        // clear the icon
        icon.sprite = null;
        icon.enabled = false;

        // clear the selected equipment
        currentEquipment = null;
    }

    public void ShowTooltip(Equipment equipment, ItemSlot itemSlot)
    {
        background.enabled = true;

        nameText.text = equipment.name;
        descriptionText.text = equipment.description;

        // The tooltip is drawn by this same object, so it snaps from the mouse to the slot that
        // just received the item.
        transform.position = itemSlot.transform.position;
    }
}
#endregion //MethodDefinitions
