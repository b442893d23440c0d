/*
 * Drives one party-list icon, tied by index to an entry of
 * PartyInventory.instance.unitInventories. Each frame it copies the linked unit's health into text
 * and a scaled bar. On campfire floors after the first level it shows an upgrade marker when gold
 * covers the weapon or armor upgrade, and it shows the rest activity unless a unit inventory is
 * open. Pointer enter and exit outline the unit and show or hide its health bar until DisableIcon
 * marks the unit dead. index must point to a valid entry before Start runs.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using DG.Tweening;

/// <summary>
/// Controls the individual icon elements that make up the party list
/// </summary>
public class UnitIcon : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    public Image background, icon, upgradeAvailable;
    /// <summary>
    /// Background color captured in Start; ToggleOff restores it after ToggleOn has turned the
    /// background white.
    /// </summary>
    private Color offColor;
    /// <summary>
    /// -1 until assigned; ToggleInventory does nothing while it is negative.
    /// </summary>
    public int index = -1;

    /// <summary>
    /// Set by DisableIcon; once it is true, hovering no longer highlights the unit.
    /// </summary>
    private bool unitDead;

    [HideInInspector]
    public bool isSmithing;

    public CanvasGroup restActivity;
    public RectTransform currentHealth, maxHealth;
    public Text healthText;

    /// <summary>
    /// Cached health bar of the linked unit; UpdateHealthBar fills it in if it was still null at
    /// Start.
    /// </summary>
    private HealthBar linkedHealth;

    // Start is called before the first frame update
    void Start()
    {
        background = GetComponent<Image>();
        offColor = background.color;

        linkedHealth = PartyInventory.instance.unitInventories[index].linkedUnit.healthBar;
    }

    // Update is called once per frame
    void Update()
    {
        UpdateHealthBar();

        // The campfire on level 1 is skipped, so neither the upgrade marker nor the rest activity
        // appears there.
        if(DungeonMaster.instance.floor == DungeonMaster.FloorType.Campfire && DungeonMaster.instance.currentLevel > 1) //ignore first downtime phase
        {

            //check to see if upgrade is available
            Inventory unitInventory = PartyInventory.instance.unitInventories[index];
            bool displayUpgrade = false;

            // Either upgrade being affordable is enough: with 50 gold, a weapon costing 60 and
            // armor costing 40 still shows the marker.
            if (unitInventory.weapon.CalculateUpgradeCost() <= PartyInventory.instance.Gold)
                displayUpgrade = true;
            if (unitInventory.armor.CalculateUpgradeCost() <= PartyInventory.instance.Gold)
                displayUpgrade = true;

            if(displayUpgrade)
            {
                upgradeAvailable.enabled = true;
            }else
            {
                upgradeAvailable.enabled = false;
            }

            // The rest activity hides while a unit inventory is open and returns when it closes.
            ToggleRestActivity(!PartyInventory.UnitInventoryOpen);
        }else
        {

            //Make sure upgrade is off
            ToggleRestActivity(false);

            upgradeAvailable.enabled = false;
        }
    }

    public void ToggleRestActivity(bool enabled)
    {
        // Turning off raycasts and interaction as well as alpha stops the hidden group from taking
        // clicks.
        restActivity.alpha = enabled? 1 : 0;
        restActivity.blocksRaycasts = enabled;
        restActivity.interactable = enabled;
    }

    public void ToggleInventory()
    {
        if (index < 0)
            return;

        PartyInventory.instance.ToggleUnitInventory(index);
    }
    public void ToggleUnitHighlight(bool highlighted)
    {
        if (PartyInventory.instance.unitInventories[index] == null)
            return;

        if (highlighted)
        {
            PartyInventory.instance.unitInventories[index].linkedUnit.EnableOutline();
            PartyInventory.instance.unitInventories[index].linkedUnit.healthBar.ShowHealthBar();
        }
        else
        {
            PartyInventory.instance.unitInventories[index].linkedUnit.DisableOutline();
            PartyInventory.instance.unitInventories[index].linkedUnit.healthBar.HideHealthBar();
        }
    }
    public void ToggleOn()
    {
        background.color = Color.white;
    }
    public void ToggleOff()
    {
        background.color = offColor;
    }
    public void OnPointerEnter(PointerEventData eventData)
    {
        if (unitDead)
            return;

        ToggleUnitHighlight(true);
    }
    public void OnPointerExit(PointerEventData eventData)
    {
        if (unitDead)
            return;

        ToggleUnitHighlight(false);
    }
    public void SetCampActivity(bool smithing)
    {
        isSmithing = smithing;
    }
    public void DisableIcon()
    {
        Button button = GetComponent<Button>();
        // Dims the first child's image to half opacity; this local hides the icon field of the
        // same name.
        Image icon = transform.GetChild(0).GetComponent<Image>();
        Color iconColor = icon.color;
        iconColor.a = 0.5f;
        button.interactable = false;
        icon.color = iconColor;
        unitDead = true;
    }

    public void UpdateHealthBar()
    {
        // Returns early while the unit has no health bar, which leaves the previous text and scale
        // in place.
        if (PartyInventory.instance.unitInventories[index].linkedUnit.healthBar == null)
            return;
        if (linkedHealth == null)
            linkedHealth = PartyInventory.instance.unitInventories[index].linkedUnit.healthBar;

        healthText.text = linkedHealth.currentHealth + "/" + linkedHealth.maxHealth;
       
        //update size of health bar
        float healthPercentage = (float) linkedHealth.currentHealth / linkedHealth.maxHealth;
        currentHealth.transform.DOScaleX(maxHealth.transform.localScale.x * healthPercentage, 1f);
    }
}
