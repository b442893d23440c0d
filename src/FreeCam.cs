using UnityEngine;

public class FreeCam : MonoBehaviour {

	// Use this for initialization
	void Start () {
        // The cursor is locked and hidden so that mouse deltas drive rotation without the pointer
        // leaving the window.
        Cursor.lockState = CursorLockMode.Locked;
        Cursor.visible = false;
	}

    float rotSpeed = 2f;
    float moveSpeed = 5f;

	// Update is called once per frame
    void Update()
    {
        float rotX = Input.GetAxis("Mouse X");
        float rotY = Input.GetAxis("Mouse Y");
        Vector3 forwardMove = transform.forward * Input.GetAxis("Vertical");
        Vector3 sideMove = transform.right * Input.GetAxis("Horizontal");
        transform.localPosition += (forwardMove + sideMove) * moveSpeed * Time.deltaTime;
        // Mouse X turns around the up axis and Mouse Y around the right axis.
        transform.Rotate(Vector3.up * rotX);
        transform.Rotate(Vector3.right * rotY);
    }
}
