/*
 * A menu option that moves the camera into the shop and back. On its first Select, it restocks the
 * weapon slots, takes over the camera and tweens it to shopCameraPosition over half a second.
 * While in the shop, the Cancel button returns control to the camera and tweens it back.
 * RestockWeapons keeps only the child slots whose object names match a restocked weapon and gives
 * each of those slots its weapon.
 */
using DG.Tweening;
using UnityEngine;

public class ShopSelection : MenuSelection
{
    public Transform shopCameraPosition;

    CameraMovement camMovement;
    bool inShop;

    public Transform weaponSlotsParent;

    public Weapon[] weaponsDebug;

    protected void Start()
    {
        base.Start();
    }

    protected void Update()
    {
        if (inShop && Input.GetButtonDown("Cancel"))
        {
            camMovement.ResumeControl(true);
            // The camera goes back to 20 units along its parent's negative z, with zero local
            // rotation.
            camMovement.transform.DOLocalMove(Vector3.back * 20, 0.5f);
            camMovement.transform.DOLocalRotate(Vector3.zero, 0.5f);
            inShop = false;
        }
        base.Update();
    }

    public override void Select()
    {
        if (!inShop)
        {
            RestockWeapons();

            // The camera script is fetched lazily on the first Select; Update uses it only after
            // inShop is set, so it is present by then.
            if (camMovement == null)
            {
                camMovement = Camera.main.GetComponent<CameraMovement>();
            }
            camMovement.HijackMovement(true);
            camMovement.transform.DOMove(shopCameraPosition.position, 0.5f);
            camMovement.transform.DORotate(shopCameraPosition.rotation.eulerAngles, 0.5f);
            inShop = true;
        }
    }

    void RestockWeapons()
    {
        Weapon[] restock = Blacksmith.RestockWeapons(0);
        // Keeps the last restock visible in the Inspector.
        weaponsDebug = restock;

        for(int i = 0; i < weaponSlotsParent.childCount; i ++)
        {
            GameObject weapon = weaponSlotsParent.GetChild(i).gameObject;
            bool found = false;
            for (int j = 0; j < restock.Length; j++)
            {
                if (weapon.name == restock[j].name)
                {
                    weapon.SetActive(true);
                    weapon.GetComponent<ShopWeapon>().weapon = restock[j];
                    found = true;
                    break;
                }
            }
            // Slots whose names match no restocked weapon are hidden.
            if (!found) weapon.SetActive(false);
        }
    }
}
