/*
 * Rest heals each party unit whose icon is not smithing, and Continue has DungeonMaster switch to
 * an encounter.
 */
using UnityEngine;
using UnityEngine.UI;

public class Campfire : MonoBehaviour
{

    public Button restButton, proceedButton;
    public static Campfire instance;

    // Start is called before the first frame update
    void Start()
    {
        instance = this;    
    }

    public void Rest() {
        UnitIcon[] activeUnits = PartyIcons.instance.icons.ToArray();
        for(int i=0; i<activeUnits.Length; i++) {
            Unit unit = PartyInventory.instance.unitInventories[activeUnits[i].index].linkedUnit;
            if (!activeUnits[i].isSmithing) {
                // Heals a third of maximum health rounded to nearest, so 20 max health heals 7,
                // from 6.6.
                unit.Heal(Mathf.RoundToInt(unit.healthBar.maxHealth * 0.33f));
            }   
        }
    }

    public void Continue() {
        DungeonMaster.instance.SwitchToEncounter();
    }
}
