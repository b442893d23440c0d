using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary> The UI element of the icons at the bottom of the dungeon menu </summary>
public class PartyIcons : MonoBehaviour
{
    #region Singleton
    /// <summary>
    /// Must exist before units call AddInventory.
    /// </summary>
    public static PartyIcons instance;
    #endregion

    #region Variables
    /// <summary> The Bottom party panel with the user icons </summary>
    [SerializeField]
    public GameObject unitIconPrefab;

    /// <summary>
    /// Kept in the same order as unitInventories, so an icon's position in this list equals its
    /// index.
    /// </summary>
    [SerializeField]
    public List<UnitIcon> icons = new List<UnitIcon>();
    #endregion //Variables
    
    #region MethodDefinitions
    // Set the instance of the singleton, reset the unit inventories and destroy the children of the party panel
    void Awake()
    {
        // set the instance of the singleton
        instance = this;

        // reset the unit inventories
        PartyInventory.instance.unitInventories = new List<Inventory>();

        // destory children of the icons if they are there for some reason.
        for(int i = transform.childCount - 1; i >= 0; i--)
        {
            // Removes any icons already under the panel so the indices line up with the fresh
            // inventory list.
            Destroy(transform.GetChild(i).gameObject);
        }
    }

    /// <summary> Instantiate an icon for the attached unit </summary> 
    public void AddInventory(Unit unit)
    {
        // add the inventory to the unit inventories 
        PartyInventory.instance.unitInventories.Add(unit.inventory);

        // instantiate the icon
        UnitIcon unitIcon = Instantiate(unitIconPrefab, transform).GetComponent<UnitIcon>();

        // set the index
        unitIcon.index = PartyInventory.instance.unitInventories.Count - 1;

        // add it to the icons
        icons.Add(unitIcon);

        // set the icon to the attached unit's icon
        unitIcon.icon.sprite = unit.unitIcon;

        // set the unit's icon
        unit.icon = unitIcon;
    }
    #endregion
}
