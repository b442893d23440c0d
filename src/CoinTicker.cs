/*
 * Displays a coin total in a child Text, and static SetCoinCount works only after Start has run.
 */
using UnityEngine;
using UnityEngine.UI;

public class CoinTicker : MonoBehaviour {

    static Text text;

    void Start() {

        text = GetComponentInChildren<Text>();
        text.text = "0";
    }

    public static void SetCoinCount(int count) {
        text.text = count.ToString();
    }
}
