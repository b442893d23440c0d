/*
 * Writes the save through SaveLoadSystem.Save whenever the application quits.
 */
using UnityEngine;

public class AutoSaver : MonoBehaviour {
    private void OnApplicationQuit() {
        SaveLoadSystem.Save();
    }
}
