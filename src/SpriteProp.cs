/*
 * Turns the object every frame to face the main camera about the vertical axis only, so it stays
 * upright.
 */
using UnityEngine;

public class SpriteProp : MonoBehaviour
{
    Transform cam;

    void Start()
    {
        cam = Camera.main.transform;
    }

    void Update()
    {
        Vector3 direction = cam.position - transform.position;
        direction.y = 0f;

        Quaternion rotation = Quaternion.LookRotation(direction);
        transform.rotation = rotation;
    }
}
