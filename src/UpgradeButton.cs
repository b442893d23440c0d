/*
 * Drives an upgrade button under an EquipSlot. Every frame it asks the slot's equipment for its
 * upgrade cost, stores the cost on the slot, shows it in gold, and enables the button only while
 * the party's gold covers it. Once a DungeonMaster exists, the button's canvas group is shown only
 * on Campfire floors and hidden on all others. UpgradesAvailable reports whether the DungeonMenu
 * scene is among the loaded scenes.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class UpgradeButton : MonoBehaviour
{
    static string dungeonMenuSceneName = "DungeonMenu";
    EquipSlot slot;
    Button upgradeButton;
    public Text upgradeCost;

    CanvasGroup group;

    public int cost;

    void Start()
    {
        group = GetComponent<CanvasGroup>();
        // The button must sit directly under the EquipSlot it upgrades.
        slot = transform.parent.GetComponent<EquipSlot>();
        upgradeButton = GetComponent<Button>();
    }

    public static bool UpgradesAvailable()
    {
        for (int i = 0; i < SceneManager.sceneCount; ++i)
        {
            if (SceneManager.GetSceneAt(i).name == dungeonMenuSceneName)
            {
                // Outside of combat
                return true;
            }
        }
        // Inside of combat
        return false;
    }
    void Update()
    {
        if (slot.Equipment != null)
        {
            cost = slot.Equipment.CalculateUpgradeCost();
            slot.upgradeCost = cost;
            upgradeCost.text = cost + " GP";

            // With Gold 40 and cost 50, the button stays disabled but still shows "50 GP".
            if (PartyInventory.instance.Gold >= cost)
            {
                upgradeButton.interactable = true;
            }
            else
            {
                upgradeButton.interactable = false;
            }
        }

        // Without a DungeonMaster, the group keeps whatever visibility it had.
        if (DungeonMaster.instance == null)
            return;

        if (DungeonMaster.instance.floor == DungeonMaster.FloorType.Campfire)
        {
            Toggle(true);
        }
        else
        {
            Toggle(false);
        }
    }
    public void Toggle(bool show)
    {
        // Alpha 0 alone would still take clicks, so interactable and blocksRaycasts are switched
        // with it.
        group.alpha = show ? 1 : 0;
        group.interactable = show;
        group.blocksRaycasts = show;
    }
}
