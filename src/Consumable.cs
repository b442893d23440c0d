/*
 * Gear of a kind that adds no fields or behaviour to Equipment.
 */
using System;

[Serializable]
public class Consumable : Equipment
{
}
