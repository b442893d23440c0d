using System;
using UnityEngine;

/// <summary>
/// Base of every piece of gear: saved with the party (BinaryFormatter) and read from the gear
/// library (JsonUtility), so the data lives in public fields.
/// </summary>
[Serializable]
public class Equipment
{
    public string name;
    public string moniker;
    public string description;
    public int value;

    // engine objects stay out of the save
    [NonSerialized]
    public Sprite sprite;

    /// <summary> Grows with the piece's value; Weapon and Armor scale it by their enchant. </summary>
    public virtual int CalculateUpgradeCost()
    {
        return value / 2 + 10;
    }
}
