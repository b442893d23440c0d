/*
 * Shows coins by enabling the first coinNum child mesh renderers and hiding the rest, and also
 * runs in the editor. On pickup, it passes the pile to DungeonMaster and destroys itself.
 */
using UnityEngine;

[ExecuteInEditMode]
public class CoinPile : MonoBehaviour {

    MeshRenderer[] coins;

    [HideInInspector]
    public int oldCoinCount = 0;
    [Range(0, 20)]
    public int coinCount = 0;

    void GetCoins() {
        coins = new MeshRenderer[transform.childCount];
        for (int i = 0; i < coins.Length; i++) {
            coins[i] = transform.GetChild(i).GetComponent<MeshRenderer>();
            coins[i].enabled = false;
        }
    }

    public void SetCoins(int coinNum) {
        coinCount = coinNum;
        // Renderers are collected on first use, and GetCoins hides every coin before the loop
        // turns the first coinNum back on.
        if (coins == null || coins.Length < 1) {
            GetCoins();
        }

        for (int i = 0; i < coins.Length; i++) {

            if (i < coinNum) {
                coins[i].enabled = true;
            }else {
                coins[i].enabled = false;
            }

        }

        oldCoinCount = coinNum;
    }

    public void PickUp() {
        DungeonMaster.instance.AddGold(this);
        Destroy(gameObject);
    }


}
