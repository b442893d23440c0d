/*
 * An Equipment kind that is serializable and adds no fields of its own.
 */
using System;

[Serializable]
public class Accessory : Equipment
{
}
