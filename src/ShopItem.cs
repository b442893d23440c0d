/*
 * The base class for clickable shop entries: a mouse-up on one opens its equipment in
 * ShopDescription's bubble.
 */
using UnityEngine;

public class ShopItem : MonoBehaviour
{
    private void OnMouseUp()
    {
        ShopDescription.instance.DisplayDescription(this, GetEquipment());
    }

    public virtual void Buy()
    {
        
    }

    public virtual Equipment GetEquipment()
    {
        return null;
    }
}
