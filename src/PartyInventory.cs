using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

/// <summary> Manages the functionality of the party inventory panels and unique unit inventories. </summary>
public class PartyInventory : MonoBehaviour
{
    #region Variables

    // access to the singleton
    public static PartyInventory instance;

    [SerializeField]
    public RectTransform unitInventoryMenu;
    [SerializeField]
    public RectTransform partyInventoryMenu;

    [SerializeField]
    public RectTransform partyItemGrid;
    [SerializeField]
    public Text goldCount;

    [SerializeField]
    public Text characterName;
    [SerializeField]
    public Text characterJob;
    [SerializeField]
    public AttackDisplay attackDisplay;

    private Vector3 unitInventoryOrigScale; 
    private Vector3 partyInventoryOrigScale;

    /// <summary>
    /// Never assigned in the shown code, so it stays 0 and open/close scaling jumps instantly.
    /// </summary>
    private float animDuration;
    
    // references to the itemslots in the inventory panel
    private ItemSlot[] itemSlots;
    private ItemSlot[] unitItemSlots;

    // tell whether an inventory is open, disables movement.
    public static bool UnitInventoryOpen;

    /// <summary>
    /// The real value; the Gold setter converts an assignment into a difference and passes it to
    /// AddGold.
    /// </summary>
    private int gold;
    // the running counter animation, stopped when the gold changes again
    private Coroutine goldCounter;
    // gold is a property, only set through the proper methods and they can have more functinality.
    public int Gold
    {
        get { return gold; }
        // Setting Gold to 50 when it holds 20 calls AddGold(30), which animates instead of
        // jumping.
        set { AddGold(value - gold, false); }
    }

    // the party's inventories
    [HideInInspector]
    public List<Equipment> partyInventory = new List<Equipment>();

    // the selected unit's inventories
    [HideInInspector]
    public List<Inventory> unitInventories = new List<Inventory>();

    // track the current open unit
    int currentOpenInventory = -1;

    #endregion //Variables

    #region MethodDefinitions
    /// <summary> 
    /// Give the player some gold.
    /// Usually additively... but sometimes the player has to pay.
    /// The counter animates towards the new amount; a zero amount just refreshes the display.
    /// </summary>
    public void AddGold(int amount, bool skipAnimation = false)
    {
        if (amount != 0)
        {
            // stop going if we're changing
            if (goldCounter != null) StopCoroutine(goldCounter);

            // set the amount
            goldCounter = StartCoroutine(AddGoldText(gold, gold + amount));

            // Both coroutines wait 1.9 seconds, so the counter and the floating text start
            // together.
            StartCoroutine(SetRisingGoldText(amount));
        }
        else
        {
            goldCount.text = gold.ToString();
        }

        // The stored value changes at once, while the display catches up after the delay.
        gold += amount;
    }

    void _SetRisingGoldText(int amount)
    {
        // find an open spot
        int i = 0;
        GameObject go = goldCount.transform.GetChild(i).gameObject;

        // Picks the first inactive child; if all are active, the last child is reused.
        while (go.activeSelf && i < goldCount.transform.childCount - 1)
        {
            i++;
            go = goldCount.transform.GetChild(i).gameObject;
        }

        // activate it
        go.SetActive(true);

        // the positions where we float
        RectTransform rect = go.GetComponent<RectTransform>();
        // Each child of the gold counter is assumed to be a reusable floating label with a Text
        // component.
        Text goldText = go.GetComponent<Text>();

        // are we losing or gaining?
        string dirChar = amount > 0 ? "+" : "";

        // set the number
        goldText.text = dirChar + amount;
        // fade the number in/out and rise
        goldText.DOFade(1f, 0f).OnComplete(() =>
        {
            goldText.DOFade(0f, 3f).OnComplete(() =>
            {
                go.SetActive(false);
                // The position resets only after the fade ends, so the label is back at its start
                // when reused.
                rect.anchoredPosition = Vector2.zero;
            });
        });
        rect.DOAnchorPos(rect.anchoredPosition + Vector2.up * 30f, 3f);

    }

    private IEnumerator SetRisingGoldText(int amount)
    {
        // Delays the floating label to match the counter animation.
        yield return new WaitForSeconds(1.9f);
        _SetRisingGoldText(amount);
    }

    /// <summary> An animation to increase the amount of gold in the display counter.  </summary>
    private IEnumerator AddGoldText(int startAmount, int endAmount)
    {
        yield return new WaitForSeconds(1.9f);

        // if they're adding gold displauy then updaet the text a bit
        // Counts by a twentieth of the sum plus one, so about twenty waits, as each lasts at least a frame.
        int step = (endAmount - startAmount) / 20 + 1;
        for (int i = startAmount; i <= endAmount; i += step)
        {
            goldCount.text = i.ToString();
            // The step delay aims for about 2 seconds in total, capped at 0.1 seconds per step;
            // for example, 10 gold gives 0.1 seconds per step, and 100 gold counts by 6 every 0.1 seconds.
            float dynamicDelay = 2f * step / (endAmount - startAmount);
            if (dynamicDelay > .1f)
            {
                dynamicDelay = .1f;
            }
            // When gold is spent the end is below the start, so the loop never runs and only the
            // final text is set.
            yield return new WaitForSeconds(dynamicDelay);
        }
        goldCount.text = endAmount.ToString();
    }

    #region Unity Callbacks

    /// <summary> Set the singleton reference </summary>
    void Awake()
    {
        // set singleton
        instance = this;
    }

    /// <summary>
    /// Store the original scales and set the inventories to zero. Store item slots.
    /// </summary>
    void Start()
    {
        if (SaveLoadSystem.currentSave != null)
        {
            // Set through the property so the loaded amount shows on the counter; loading 0 just
            // writes "0".
            Gold = SaveLoadSystem.currentSave.gold;
        }
        else
        {
            Gold = 0;
        }
        // store original scales
        unitInventoryOrigScale = unitInventoryMenu.localScale;
        partyInventoryOrigScale = partyInventoryMenu.localScale;

        // set the scales to zero
        unitInventoryMenu.localScale = Vector3.zero;
        // Panels start at zero scale, and equality with the original scale is what marks a panel
        // as open.
        partyInventoryMenu.localScale = Vector3.zero;

        // store references to the itemslots
        itemSlots = new ItemSlot[partyItemGrid.childCount];

        for (int i = 0; i < partyItemGrid.childCount; i++)
        {
            itemSlots[i] = partyItemGrid.GetChild(i).GetComponent<ItemSlot>();
            // Forces every party slot to write to the shared party list rather than a unit
            // inventory.
            itemSlots[i].unitIndex = -1;
        }

        // The EquipSlot array is assigned to an ItemSlot array, which requires EquipSlot to derive
        // from ItemSlot.
        unitItemSlots = unitInventoryMenu.GetComponentsInChildren<EquipSlot>();
    }

    #endregion //Unity Callbacks
    /// <summary>
    /// Opens, closes or switches the unit panel. The panel counts as open when its scale equals the
    /// original scale.
    /// </summary>
    public void ToggleUnitInventory(int index)
    {
        // if we're going from zero to something
        if (unitInventoryMenu.localScale == unitInventoryOrigScale)
        {
            // toggle off the current open one.
            PartyIcons.instance.icons[currentOpenInventory].ToggleOff();
            // Switching units zeroes the scale first, so the tween below reopens the panel instead
            // of closing it.
            if (index != currentOpenInventory)
            {
                // and we're opening a new menu then close the currently open
                unitInventoryMenu.localScale = Vector3.zero;
            }
        }

        currentOpenInventory = index;
        characterName.text = unitInventories[index].linkedUnit.GetFullName();
        characterJob.text = unitInventories[index].linkedUnit.GetJobTitle();
        // clear and add items to the unit grid
        for(int i = 0; i < unitItemSlots.Length; i++)
        {
            unitItemSlots[i].unitIndex = index;
            // Each slot is cleared and then refilled in detached mode, so redrawing never changes
            // the inventory lists.
            unitItemSlots[i].Clear(true);
            // Tries weapon, then armor, then accessory; the first item the slot accepts fills it,
            // so each slot type takes its matching item.
            if (unitInventories[index].weapon != null)
            {
                if (unitItemSlots[i].AssignItem(unitInventories[index].weapon, true))
                {
                    continue;
                }
            }
            if(unitInventories[index].armor != null)
            {
                if (unitItemSlots[i].AssignItem(unitInventories[index].armor, true))
                {
                    continue;
                }
            }
            if (unitInventories[index].accessory != null)
            {
                unitItemSlots[i].AssignItem(unitInventories[index].accessory, true);
            }
        }

        // set the class info
        FindObjectOfType<AttackDisplay>().SetClassAttackPattern(unitInventories[index].linkedUnit.attackRange, unitInventories[index].linkedUnit.attackDescription);

        // highlight the current unit inventory icon if it is not going away.
        if (unitInventoryMenu.localScale != unitInventoryOrigScale)
        {
            PartyIcons.instance.icons[index].ToggleOn();
        }

        // Read before the tween runs, so this flag reflects the state the panel is animating
        // toward.
        UnitInventoryOpen = unitInventoryMenu.localScale != unitInventoryOrigScale;

        // animate them open and shut.
        unitInventoryMenu.DOScale(unitInventoryMenu.localScale == unitInventoryOrigScale ? Vector3.zero : unitInventoryOrigScale, animDuration);
    }

    /// <summary>
    /// Toggles the party panel between zero scale and its original scale.
    /// </summary>
    public void TogglePartyInventory()
    {
        // animate them open and shut.
        partyInventoryMenu.DOScale(partyInventoryMenu.localScale == partyInventoryOrigScale ? Vector3.zero : partyInventoryOrigScale, animDuration);
    }

    /// <summary>
    /// Find an item slot to put the given item in.
    /// </summary>
    /// <param name="equip"></param>
    public void AddEquipment(Equipment equip, int index = -1)
    {
        // if we're looking at the party inventory
        if (index < 0)
        {
            // Fills the first empty slot; if every slot is full the item is dropped silently.
            for (int i = 0; i < itemSlots.Length; i++)
            {
                if (itemSlots[i].Equipment == null)
                {
                    // Not detached, so this also appends the item to partyInventory.
                    itemSlots[i].AssignItem(equip);
                    return;
                }
            }
        }
        // if we're looking at a unit's inventory
        else
        {
            // A unit's item goes straight into its inventory, with no slot redraw until that
            // unit's panel is reopened.
            unitInventories[index].Equip(equip);
        }
    }
    #endregion //MethodDefinitions
}
