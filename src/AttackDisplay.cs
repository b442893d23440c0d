using UnityEngine;
using UnityEngine.UI;

public class AttackDisplay : MonoBehaviour
{

    public Text attackDescription;


    /// <summary>
    /// Sets up the visual for the player to see potential range and power of attacks
    /// </summary>
    /// <param name="attackGrid"></param>
    /// <param name="textDescription"></param>
    public void SetClassAttackPattern(int[,] attackGrid, string textDescription = "") {

        // attackGrid needs at least 3x3 entries, and this object needs nine Image children, with
        // cell [i,o] at child i*3+o.
        for (int i = 0; i < 3; i++) {
            for (int o = 0; o < 3; o++) {
                //Get Hexagon
                Image hex = transform.GetChild(o + (i * 3)).GetComponent<Image>();

                //Set Reach second
                if (attackGrid[i, o] == 1) {
                    hex.color = Color.red;
                } else if (attackGrid[i, o] == 2) {
                    hex.color = Color.white;
                } else {
                    hex.color = Color.grey;
                }
            }
        }

        attackDescription.text = textDescription;
    }
}
