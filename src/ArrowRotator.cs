/*
 * Turns this object each frame to match a camera rig, taking the main camera's parent as a
 * vertical joint and that joint's parent as a horizontal joint. Depending on the vertical joint's
 * pitch and the chosen axis, it flips or turns the object from its starting rotation. For the Y
 * axis it also adds the horizontal joint's rotation.
 */
using UnityEngine;

public class ArrowRotator : MonoBehaviour {

    private Transform vertJoint, horizontalJoint;
    private Quaternion horizontalOrigRot, origRot;

    private Vector3 eulerAngles;
    public enum Axis {X,Y,Z};
    public Axis axis;

    void Start() {
        vertJoint = Camera.main.transform.parent;
        horizontalJoint = vertJoint.parent;
        horizontalOrigRot = horizontalJoint.localRotation;
        origRot = transform.localRotation;
    }

    void Update() {
        eulerAngles = vertJoint.localRotation.eulerAngles;
        // An x above 180 is a negative pitch wrapped into the 0 to 360 range that Unity returns
        // for Euler angles.
        if(vertJoint.localRotation.eulerAngles.x <0 || vertJoint.localRotation.eulerAngles.x > 180) {

            //Upwards arrow on y axis (Close)
            if (axis==ArrowRotator.Axis.X){
                transform.localRotation = origRot * Quaternion.Euler(180, 0, 0);
            } else if(axis ==ArrowRotator.Axis.Y) {
                transform.localRotation = origRot * Quaternion.Euler(0,-90, 0) * (horizontalOrigRot * horizontalJoint.localRotation);
            } else {
                transform.localRotation = origRot * Quaternion.Euler(0, 0, 180);
            }
        } else {

            if (axis == ArrowRotator.Axis.Y) {
                transform.localRotation = origRot * Quaternion.Euler(0, 90, 0) * (horizontalOrigRot * horizontalJoint.localRotation);
            } else {
                transform.localRotation = origRot;
            }
        }
    }
}
