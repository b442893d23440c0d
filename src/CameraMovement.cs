using DG.Tweening;
using UnityEngine;

/// <summary>
/// On the main camera, under a vertical joint under a horizontal joint. A two-finger swipe turns the
/// rig a quarter turn around the anchor, or, while the anchor is the menu cube, turns the cube itself
/// a quarter turn so that another face comes up; the rig moves to the anchor whenever the anchor changes.
/// Slides and the shop take control away with HijackMovement and give it back with ResumeControl.
/// </summary>
public class CameraMovement : MonoBehaviour
{
    public static CameraMovement instance;

    // the object the view turns around and follows
    public Transform anchor;
    public float moveTime = 0.5f;
    public Ease ease = Ease.InOutCubic;

    // how far (pixels) two fingers must move before the view turns
    public float swipeDistance = 50f;

    // fired with +1 (swipe right) or -1 (swipe left) for each horizontal turn
    public CameraRotateEvent onRotate = new CameraRotateEvent();

    Transform verticalJoint, horizontalJoint, followed;
    float yaw, pitch;
    bool hijacked, rigHeld, swiping, turned;
    Vector2 swipeStart;

    void Awake()
    {
        instance = this;
        verticalJoint = transform.parent;
        horizontalJoint = verticalJoint.parent;
        yaw = horizontalJoint.localEulerAngles.y;
        pitch = verticalJoint.localEulerAngles.x;
        if (pitch > 180)
        {
            pitch -= 360;
        }
    }

    /// <summary> One turn per swipe, along the axis the fingers moved most. </summary>
    void Update()
    {
        if (Input.touchCount != 2)
        {
            swiping = false;
            return;
        }
        Vector2 position = Input.GetTouch(0).position;
        if (!swiping || Input.GetTouch(0).phase == TouchPhase.Began)
        {
            swiping = true;
            turned = false;
            swipeStart = position;
        }
        float dx = position.x - swipeStart.x;
        float dy = position.y - swipeStart.y;
        if (hijacked || turned || (Mathf.Abs(dx) < swipeDistance && Mathf.Abs(dy) < swipeDistance))
        {
            return;
        }
        turned = true;
        if (Mathf.Abs(dx) > Mathf.Abs(dy))
        {
            TurnHorizontal(dx > 0 ? 1 : -1);
        }
        else
        {
            // the view tips with the fingers: up looks from below, down from above
            TurnVertical(dy > 0 ? -1 : 1);
        }
    }

    void LateUpdate()
    {
        if (anchor != followed && !rigHeld)
        {
            followed = anchor;
            if (anchor != null)
            {
                horizontalJoint.DOMove(anchor.position, moveTime).SetEase(ease);
            }
        }
    }

    void TurnHorizontal(int direction)
    {
        if (anchor == DungeonMaster.menuAnchor)
        {
            // left brings the face on the right up, right the face on the left
            TurnMenuCube(horizontalJoint.forward, direction);
        }
        else
        {
            yaw = (yaw + 90 * direction) % 360;
            horizontalJoint.DOKill();
            horizontalJoint.DOLocalRotate(new Vector3(0, yaw, 0), moveTime).SetEase(ease);
        }
        onRotate.Invoke(direction);
        // tutorial step 1 asks the player to turn the camera
        if (TurnManager.Mode == TurnManager.GameMode.Tutorial && TutorialManager.instance.index == 1)
        {
            TutorialManager.instance.IncrementTutorial();
        }
    }

    /// <summary> Tilts between looking from below (-90) and from above (90). </summary>
    void TurnVertical(int direction)
    {
        if (anchor == DungeonMaster.menuAnchor)
        {
            // up brings the face towards the camera up, down the face away from it
            TurnMenuCube(horizontalJoint.right, direction);
            return;
        }
        pitch += 90 * direction;
        if (pitch > 90)
        {
            pitch = 90;
        }
        if (pitch < -90)
        {
            pitch = -90;
        }
        verticalJoint.DOKill();
        verticalJoint.DOLocalRotate(new Vector3(pitch, 0, 0), moveTime).SetEase(ease);
    }

    /// <summary> A quarter turn of the menu cube around a world axis; a turn still running ends first. </summary>
    void TurnMenuCube(Vector3 axis, int direction)
    {
        anchor.DOComplete();
        anchor.DORotate((Quaternion.AngleAxis(-90 * direction, axis) * anchor.rotation).eulerAngles, moveTime).SetEase(ease);
    }

    /// <summary>
    /// The player's swipes stop turning the view. With holdRig the rig also stops following the
    /// anchor, since the caller moves the camera itself (the shop).
    /// </summary>
    public void HijackMovement(bool holdRig)
    {
        hijacked = true;
        rigHeld = holdRig;
    }

    /// <summary> Swipes turn the view again; with releaseRig the rig follows the anchor again. </summary>
    public void ResumeControl(bool releaseRig = true)
    {
        hijacked = false;
        if (releaseRig)
        {
            rigHeld = false;
        }
    }
}
