using UnityEngine;

/// <summary>
/// Marks a pickup lying on a tile (the potion that survival spawns).
/// </summary>
public class Item : MonoBehaviour
{
}
