/*
 * Lets a player drag across a cube to pick one slice, slide it apart, give it a quarter turn and
 * close it up again. A touch on the cube gathers the selector boxes that overlap this object. A
 * drag longer than 1.25 units picks the box whose forward axis lies along the drag, and
 * SeperateSelection tweens the slice or its neighbours 0.5 units apart and shows the rotate
 * arrows. A turn comes from a second drag (RotateSelection) or from RotateLeft/RotateRight.
 * ReturnSelection then closes the gap and clears the shared state when its tweens finish, and
 * Update ignores drags while moving is set.
 */
using DG.Tweening;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Selector : MonoBehaviour
{
    Camera cam;
    LayerMask cubeMask;
    RaycastHit hit;
    MeshRenderer rend;
    LayerMask selectorMask;
    /// <summary>
    /// Selector colliders that overlapped this object's box when the touch began. The array starts
    /// empty, so the loop in SelectDirection runs zero times until a touch fills it.
    /// </summary>
    Collider[] currentSelectors = new Collider[0];
    Selections selections;

    public static Selector instance;
    /// <summary>
    /// The slice box picked by SelectDirection. ReturnSelection sets it back to null only when its
    /// tweens finish.
    /// </summary>
    public static Collider currentSelector;
    /// <summary>
    /// While this is set, a touch on the cube does not start a drag.
    /// </summary>
    public static Unit currentUnit;

    Vector3 dragStart;
    Vector3 dragEnd;
    bool dragging;
    /// <summary>
    /// True from SeperateSelection until ReturnSelection's final tween completes. While it is true,
    /// a drag turns the slice; otherwise a drag picks a slice.
    /// </summary>
    public bool seperated;
    /// <summary>
    /// Set while a separate, turn or return tween runs. While it is set, Update skips drag handling
    /// and Escape, and EndSelection leaves the slice out.
    /// </summary>
    bool moving;
    bool checkingClicks;
    public static bool unitSelected;
    /// <summary>
    /// The position that an outer slice is tweened back to in ReturnSelection.
    /// </summary>
    Vector3 selectorOrigin;
    /// <summary>
    /// The normalized direction from SeperateSelection. Its first nonzero component, checked in x,
    /// y, z order, picks the plane that GetRotatePos projects into.
    /// </summary>
    Vector3 currentAxis;
    float origAngle;
    float currentAngle;
    /// <summary>
    /// Cleared on release and on return, so the next rotate drag takes a fresh reference angle.
    /// </summary>
    bool origAngleSet;
    /// <summary>
    /// When true, drags after separation do not turn the slice, and turns come through
    /// RotateLeft/RotateRight.
    /// </summary>
    public bool useRotateUI = true;

    /// <summary>
    /// The last same-direction neighbour found ahead of and behind a middle slice. Each raycast
    /// loop overwrites these, so only the last hit is kept.
    /// </summary>
    Transform forwardTransform;
    Transform backTransform;
    Vector3 forwardOrigin;
    Vector3 backOrigin;

    /// <summary>
    /// One arrow group for each SelectBox.Direction. ToggleArrowsOn shows the group that matches
    /// the chosen slice.
    /// </summary>
    public CanvasGroup horizontalArrows;
    public CanvasGroup verticalArrows;
    public CanvasGroup forwardArrows;
    bool rotateArrowsShown;

    /// <summary>
    /// Shared by the static sound methods. It is assigned in Start, so those methods need a
    /// Selector that has started.
    /// </summary>
    static AudioSource source;
    public AudioClip rotateSound;
    /// <summary>
    /// Static copies of the inspector clips, which PlayUnitSound and PlayHitSound can reach without
    /// an instance.
    /// </summary>
    static AudioClip UnitSound;
    public AudioClip unitSound;
    public AudioClip hitSound;
    static AudioClip HitSound;

    /// <summary>
    /// A tween duration in seconds, not a rate, so larger values turn the slice more slowly.
    /// Returns use half of it.
    /// </summary>
    public float rotSpeed = 0.1f;
    /// <summary>
    /// Applied only to the rotation tweens; the move tweens keep DOTween's default ease.
    /// </summary>
    Ease easing = Ease.InOutCubic;

    void Start()
    {
        instance = this;
        rend = GetComponentInChildren<MeshRenderer>();
        cam = Camera.main;
        // NameToLayer gives a layer index, and shifting 1 by that index gives the single-bit mask
        // that Raycast expects; for example, layer 8 becomes 256.
        cubeMask = 1 << LayerMask.NameToLayer("Cube");
        selectorMask = 1 << LayerMask.NameToLayer("Selector");
        selections = FindObjectOfType<Selections>();
        // A time of zero hides all three arrow groups at once and stops them from taking clicks.
        SetArrows(horizontalArrows, 0, false, 0);
        SetArrows(verticalArrows, 0, false, 0);
        SetArrows(forwardArrows, 0, false, 0);
        UnitSound = unitSound;
        HitSound = hitSound;
        source = GetComponent<AudioSource>();
        source.clip = rotateSound;
    }

    // Update is called once per frame
    void Update()
    {
        // Input is read in ImprovedCombat and Dungeon modes, and in other modes only while player
        // index 0 is current.
        if (TurnManager.Mode == TurnManager.GameMode.ImprovedCombat || TurnManager.Mode == TurnManager.GameMode.Dungeon || (TurnManager.currentPlayerIndex == 0))
        {
            Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);

            // Escape puts a split slice back once its tween has ended; the selector list is cleared
            // even when no slice is held.
            if (seperated && !moving && Input.GetKeyDown(KeyCode.Escape))
            {
                if (currentSelector != null)
                {
                    ReturnSelection();
                    source.clip = rotateSound;
                    source.Play();
                }
                currentSelectors = new Collider[0];
            }

            // Drag handling runs before this frame's touch checks, so it works from the dragStart
            // that an earlier frame set.
            if (dragging)
            {
                // With a slice out, the drag turns it when drag rotation is enabled; without one,
                // the drag picks a slice. Neither happens while a tween is running.
                if (seperated && !moving)
                {
                    if (!useRotateUI)
                    {
                        dragEnd = GetRotatePos();
                        RotateSelection();
                    }
                }
                else if(!moving)
                {
                    // GetTargetPoint snaps the pointer to one world axis through dragStart before
                    // SelectDirection tests it.
                    dragEnd = GetTargetPoint();
                    SelectDirection();
                }
            }

            // A second finger or a held LeftShift cancels the drag and skips the rest of this
            // frame's input.
            if(Input.touchCount > 1 || Input.GetKey(KeyCode.LeftShift))
            {
                dragging = false;
                return;
            }
            
            // Under a single touch, the selector jumps to the centre of the cube that the pointer
            // is over.
            if (Input.touchCount == 1 && Physics.Raycast(ray, out hit, 1000, cubeMask))
            {
                transform.position = hit.transform.position;
            }

            // A new drag starts only while cube turns remain, no unit is chosen and the press
            // lands on the cube.
            if (TurnManager.cubeTurnsLeft > 0 && Input.touchCount == 1)
            {
                if (Input.GetTouch(0).phase == TouchPhase.Began)
                {
                    if (currentUnit == null && Physics.Raycast(ray, out hit, 1000, cubeMask))
                    {
                        if (!seperated)
                        {
                            // Half of localScale gives the half extents, so the query box matches
                            // this object's size and rotation and finds only colliders on the
                            // selector layer.
                            currentSelectors = Physics.OverlapBox(transform.position, transform.localScale * 0.5f, transform.rotation, selectorMask);

                            // dragEnd is reset to dragStart, which gives a zero direction, so
                            // SelectDirection picks nothing until the finger moves.
                            dragStart = transform.position;
                            dragEnd = dragStart;
                        }
                        else if (currentSelector != null)
                        {
                            // The start point is taken in the slice's plane, so RotateSelection
                            // compares two points that lie in the same plane.
                            dragStart = GetRotatePos();
                        }

                        dragging = true;
                        // Returning here skips the release checks on the frame the drag starts.
                        return;
                    }
                }
            }

            if (Input.touchCount == 1)
            {
                if (Input.GetTouch(0).phase == TouchPhase.Ended)
                {
                    // A release with no drag in progress, because the press missed the cube or was
                    // blocked, starts EndSelection to put an open slice back.
                    if (!dragging)
                    {
                        StartCoroutine(EndSelection());
                    }
                    dragging = false;
                    origAngleSet = false;
                    // When no slice is separated, the candidate is dropped on release; an open
                    // slice keeps it.
                    if (!seperated && !moving)
                    {
                        currentSelector = null;
                    }
                }
            }
        }
    }

    /// <summary>
    /// The check waits one frame, so a turn started in the meantime, which sets moving, keeps the
    /// slice out instead of returning it.
    /// </summary>
    IEnumerator EndSelection()
    {
        yield return null;
        if (!moving && seperated)
        {
            ReturnSelection();
            source.clip = rotateSound;
            source.Play();
        }
    }

    /// <summary>
    /// With a positive time, the group fades and its interactivity changes when the fade ends,
    /// after the callback runs. With zero time, everything changes at once and the callback runs
    /// last.
    /// </summary>
    void SetArrows(CanvasGroup group, float alpha, bool interactable = true, float time = 0.1f, Action callback = null)
    {
        if(time > 0)
        group.DOFade(alpha, time).OnComplete(() => {
            if (callback != null)
            {
                callback();
            }
            group.interactable = interactable;
            group.blocksRaycasts = interactable;
        });
        else
        {
            group.alpha = alpha;
            group.interactable = interactable;
            group.blocksRaycasts = interactable;
            if (callback != null)
                callback();
        }
    }

    /// <summary>
    /// Both static sound methods swap the clip on the one shared source, which cuts off whatever it
    /// was playing.
    /// </summary>
    public static void PlayUnitSound()
    {
        source.clip = UnitSound;
        source.Play();
    }

    public static void PlayHitSound()
    {
        source.clip = HitSound;
        source.Play();
    }

    /// <summary>
    /// Projects the pointer to 20 units from the camera, then replaces the coordinate along
    /// currentAxis with the slice's own. For example, with currentAxis (0,0,-1) the x and y tests
    /// fail, so z is set to the slice's z. The method needs currentSelector to be set.
    /// </summary>
    public Vector3 GetRotatePos()
    {
        Vector3 mousePos = Input.mousePosition;
        mousePos.z = 20;
        Vector3 returnPos = Camera.main.ScreenToWorldPoint(mousePos);
        if(currentAxis.x != 0)
        {
            returnPos.x = currentSelector.transform.position.x;
        }
        else if(currentAxis.y != 0)
        {
            returnPos.y = currentSelector.transform.position.y;
        }
        else
        {
            returnPos.z = currentSelector.transform.position.z;
        }
        return returnPos;
    }

    /// <summary>
    /// Projects the pointer at dragStart's camera depth and keeps only the largest component of its
    /// offset from dragStart. For example, an offset of (2, 0.5, -1) gives (start.x+2, start.y,
    /// start.z). On a tie, the later axis in x, y, z order wins.
    /// </summary>
    public Vector3 GetTargetPoint()
    {
        Vector3 mousePos = Input.mousePosition;
        mousePos.z = Camera.main.WorldToScreenPoint(dragStart).z;
        Vector3 returnPos = Camera.main.ScreenToWorldPoint(mousePos);
        Vector3 dif = returnPos - dragStart;
        returnPos = dif + dragStart;
        if(Mathf.Abs(dif.x) > Mathf.Abs(dif.y))
        {
            if(Mathf.Abs(dif.x) > Mathf.Abs(dif.z))
            {
                returnPos = new Vector3(returnPos.x, dragStart.y, dragStart.z);
            }
            else
            {
                returnPos = new Vector3(dragStart.x, dragStart.y, returnPos.z);
            }
        }
        else if(Mathf.Abs(dif.y) > Mathf.Abs(dif.z))
        {
            returnPos = new Vector3(dragStart.x, returnPos.y, dragStart.z);
        }
        else
        {
            returnPos = new Vector3(dragStart.x, dragStart.y, returnPos.z);
        }
        
        return returnPos;
    }

    /// <summary>
    /// Runs every frame of a drag until a slice separates.
    /// </summary>
    void SelectDirection()
    {
        // dir points from dragEnd back to dragStart, against the drag, and stays zero while the
        // finger has not moved.
        Vector3 dir = (dragStart - dragEnd).normalized;
        if (TurnManager.cubeTurnsLeft > 0 && dir != Vector3.zero)
        {
            // Drags of 1.25 units or less pick nothing. For example, a start at (0,0,0) and an end
            // at (2,0,0) give a length of 2 and a dir of (-1,0,0).
            if ((dragStart - dragEnd).magnitude > 1.25f)
            {
                for (int i = 0; i < currentSelectors.Length; i++)
                {
                    // A box qualifies when its forward axis is within 5 degrees of the drag line
                    // in either direction; in the example, that means boxes facing +x or -x.
                    if (Vector3.Angle(currentSelectors[i].transform.forward, dir) < 5f || Vector3.Angle(currentSelectors[i].transform.forward, -dir) < 5f)
                    {
                        // A middle box is taken with no further test, because SeperateSelection
                        // moves its neighbours instead of the box itself.
                        if (currentSelectors[i].GetComponent<SelectBox>().inMiddle)
                        {
                            currentSelector = currentSelectors[i];
                            currentSelector.GetComponent<MeshRenderer>().enabled = true;
                            if (!seperated)
                            {
                                SeperateSelection(dir);
                            }
                        }
                        else
                        {
                            // -dir is the direction the finger moved, so this ray looks 10 units
                            // beyond the box on that side.
                            RaycastHit[] cast = Physics.RaycastAll(currentSelectors[i].transform.position, -dir, 10, cubeMask);

                            bool first = true;
                            for (int j = 0; j < cast.Length; j++)
                            {
                                if (cast[j].transform != transform)
                                {
                                    first = false;
                                    break;
                                }
                            }
                            // The outer box is taken only when the ray found nothing but this
                            // object, meaning no cube lies beyond it in the drag direction.
                            if (first)
                            {
                                currentSelector = currentSelectors[i];
                                currentSelector.GetComponent<MeshRenderer>().enabled = true;
                                if (!seperated)
                                {
                                    SeperateSelection(dir);
                                }
                            }
                        }
                    }
                    else
                    {
                        // Boxes that do not lie along the drag have their mesh hidden.
                        currentSelectors[i].GetComponent<MeshRenderer>().enabled = false;
                    }
                }
            }
        }
    }
    /// <summary>
    /// Measures the angle that the pointer has swept around the slice centre since dragStart,
    /// signed by the y component of the cross product. Once the angle passes 20 degrees either way,
    /// the slice gets a quarter turn, and moving stops Update from calling this method again. For
    /// example, a 25-degree sweep with a negative cross y becomes -25 and turns the slice by +90 on
    /// z.
    /// </summary>
    void RotateSelection()
    {
        Debug.DrawRay(currentSelector.transform.position, dragStart);
        Debug.DrawRay(currentSelector.transform.position, dragEnd);

        Transform trans = currentSelector.transform;
        // origAngle is taken only once per drag, until origAngleSet is cleared again.
        if (!origAngleSet)
        {
            origAngle = Vector3.Angle(trans.up, dragStart - trans.position);
            origAngleSet = true;
        }
        currentAngle = Vector3.Angle(dragStart - trans.position, dragEnd - trans.position);
        if (Vector3.Cross(dragStart - trans.position, dragEnd - trans.position).y < 0)
        {
            currentAngle = -currentAngle;
        }

        if (currentAngle > 20)
        {
            moving = true;
            trans.DOLocalRotate(trans.localRotation.eulerAngles + Vector3.forward * -90, rotSpeed).SetEase(easing).OnComplete(() => {
                ReturnSelection();
                // TakeAction runs as soon as ReturnSelection has started its tweens, not when the
                // slice is back in place.
                TurnManager.TakeAction();
            });
        }
        else if(currentAngle < -20)
        {
            moving = true;
            trans.DOLocalRotate(trans.localRotation.eulerAngles + Vector3.forward * 90, rotSpeed).SetEase(easing).OnComplete(() => {
                ReturnSelection();
                TurnManager.TakeAction();
            });
        }
    }

    /// <summary>
    /// Fades out the arrow group for the slice's direction, and the fade's callback clears
    /// rotateArrowsShown. Any direction other than Forward or Horizontal uses the vertical group.
    /// currentSelector must still be set, which ReturnSelection keeps true until its tweens end.
    /// </summary>
    public void ToggleArrowsOff()
    {
        SelectBox.Direction dir = currentSelector.GetComponent<SelectBox>().direction;
        if (dir == SelectBox.Direction.Forward)
        {
            SetArrows(forwardArrows, 0, false, 0.1f, () => rotateArrowsShown = false);
        }
        else if (dir == SelectBox.Direction.Horizontal)
        {
            SetArrows(horizontalArrows, 0, false, 0.1f, () => rotateArrowsShown = false);
        }
        else
        {
            SetArrows(verticalArrows, 0, false, 0.1f, () => rotateArrowsShown = false);
        }
    }

    /// <summary>
    /// Moves the matching arrow group onto the slice and fades it in; the arrows become clickable
    /// when the 0.1 s fade ends.
    /// </summary>
    public void ToggleArrowsOn()
    {
        SelectBox.Direction dir = currentSelector.GetComponent<SelectBox>().direction;
        if (dir == SelectBox.Direction.Forward)
        {
            forwardArrows.transform.position = currentSelector.transform.position;
            rotateArrowsShown = true;
            SetArrows(forwardArrows, 1);
        }
        else if (dir == SelectBox.Direction.Horizontal)
        {
            horizontalArrows.transform.position = currentSelector.transform.position;
            rotateArrowsShown = true;
            SetArrows(horizontalArrows, 1);
        }
        else
        {
            verticalArrows.transform.position = currentSelector.transform.position;
            rotateArrowsShown = true;
            SetArrows(verticalArrows, 1);
        }
    }
    /// <summary>
    /// The parameterless overloads turn the separated slice and need currentSelector to be set.
    /// </summary>
    public void RotateLeft()
    {
        RotateLeft(currentSelector.transform);
    }

    /// <summary>
    /// With freeMove, the box turns on its own: it gathers its children, tweens, then releases them
    /// and clears moving, without spending a turn or returning a slice. Otherwise a cube turn is
    /// spent first, and after the tween ReturnSelection runs with TakeAction as its callback, so
    /// the action follows the finished return. Adding 90 to the z Euler angle turns the box about
    /// its own z axis and leaves its forward unchanged.
    /// </summary>
    public void RotateLeft(Transform selectBox, bool freeMove = false)
    {
        moving = true;
        if (freeMove)
        {
            selectBox.GetComponent<SelectBox>().SelectChildren();
        }
        else
        {
            TurnManager.TurnCube();
        }
        selectBox.DOLocalRotate(selectBox.localRotation.eulerAngles + Vector3.forward * 90, rotSpeed).SetEase(easing).OnComplete(() => {
            if (!freeMove)
            {
                ReturnSelection(() => TurnManager.TakeAction());
            }
            else
            {
                selectBox.GetComponent<SelectBox>().ReleaseChildren();
                moving = false;
            }
        });
        source.clip = rotateSound;
        source.Play();
    }

    public void RotateRight()
    {
        RotateRight(currentSelector.transform);
    }

    /// <summary>
    /// Mirrors RotateLeft but turns by -90 on z.
    /// </summary>
    public void RotateRight(Transform selectBox, bool freeMove = false)
    {
        moving = true;
        if (freeMove)
        {
            selectBox.GetComponent<SelectBox>().SelectChildren();
        }
        else
        {
            TurnManager.TurnCube();
        }
        selectBox.DOLocalRotate(selectBox.localRotation.eulerAngles + Vector3.forward * -90, rotSpeed).SetEase(easing).OnComplete(() => {
            if (!freeMove)
            {
                ReturnSelection(() => TurnManager.TakeAction());
            }
            else
            {
                selectBox.GetComponent<SelectBox>().ReleaseChildren();
                moving = false;
            }
        });
        source.clip = rotateSound;
        source.Play();
    }

    /// <summary>
    /// The cubes of the chosen slice are gathered first. For a middle slice, same-direction boxes
    /// found by 100-unit rays ahead of and behind it are pushed 0.5 units further out while the
    /// slice stays put. An outer slice instead slides 0.5 units in the drag direction; for example,
    /// a dir of (-1,0,0) moves it by (+0.5,0,0).
    /// </summary>
    void SeperateSelection(Vector3 direction)
    {
        moving = true;
        seperated = true;
        currentAxis = direction;
        selectorOrigin = currentSelector.transform.position;

        selections.SelectChildren(currentSelector.transform);
        if (currentSelector.GetComponent<SelectBox>().inMiddle)
        {
            RaycastHit[] forward = Physics.RaycastAll(currentSelector.transform.position, currentSelector.transform.forward, 100, selectorMask);
            for (int i = 0; i < forward.Length; i++)
            {
                // Boxes of another SelectBox direction on the ray are ignored.
                if (forward[i].transform.GetComponent<SelectBox>().direction == currentSelector.transform.GetComponent<SelectBox>().direction)
                {
                    forwardTransform = forward[i].transform;
                    forwardOrigin = forwardTransform.position;
                    forwardTransform.GetComponent<SelectBox>().SelectChildren();
                    forwardTransform.DOMove(forwardTransform.position + currentSelector.transform.forward * 0.5f, rotSpeed);
                }
            }
            RaycastHit[] back = Physics.RaycastAll(currentSelector.transform.position, -currentSelector.transform.forward, 100, selectorMask);
            for (int i = 0; i < back.Length; i++)
            {
                if (back[i].transform.GetComponent<SelectBox>().direction == currentSelector.transform.GetComponent<SelectBox>().direction)
                {
                    backTransform = back[i].transform;
                    backOrigin = backTransform.position;
                    backTransform.GetComponent<SelectBox>().SelectChildren();
                    // For a middle slice, the arrows appear and input resumes only when a back
                    // push finishes.
                    backTransform.DOMove(backTransform.position - currentSelector.transform.forward * 0.5f, rotSpeed).OnComplete(() => {
                        ToggleArrowsOn();
                        moving = false;
                    });
                }
            }
        }
        else
        {
            // For an outer slice, its own slide-out tween shows the arrows and clears moving.
            currentSelector.transform.DOMove(currentSelector.transform.position - direction * 0.5f, rotSpeed).OnComplete(() => {
                ToggleArrowsOn();
                moving = false;
            });
        }

        source.clip = rotateSound;
        source.Play();
    }

    /// <summary>
    /// Undoes SeperateSelection, and with no slice chosen the callback runs at once. For a middle
    /// slice, the neighbours are found again from the slice's current position and pulled 0.5 units
    /// back in at half rotSpeed. Because a turn about local z keeps forward unchanged, the same
    /// boxes are found after a turn. An outer slice is tweened to selectorOrigin over a fixed 0.25
    /// s. The callback and the state reset happen when the last of these tweens ends.
    /// </summary>
    public void ReturnSelection(Action callback = null)
    {
        if (currentSelector == null)
        {
            if (callback != null)
                callback();
            return;
        }
        if (currentSelector.GetComponent<SelectBox>().inMiddle)
        {
            RaycastHit[] forward = Physics.RaycastAll(currentSelector.transform.position, currentSelector.transform.forward, 100, selectorMask);
            for (int i = 0; i < forward.Length; i++)
            {
                if (forward[i].transform.GetComponent<SelectBox>().direction == currentSelector.transform.GetComponent<SelectBox>().direction)
                {
                    forwardTransform = forward[i].transform;
                    // DOKill stops any unfinished push on this box before the pull-back starts.
                    forwardTransform.DOKill();
                    forwardTransform.DOMove(forwardTransform.position - currentSelector.transform.forward * 0.5f, rotSpeed * 0.5f).OnComplete(() => {
                        forwardTransform.GetComponent<SelectBox>().ReleaseChildren();
                        if(TurnManager.instance.mode == TurnManager.GameMode.Dungeon && TurnManager.Mode == TurnManager.GameMode.Encounter)
                        {
                            CombatConnections.instance.ScanConnections();
                        }
                    });
                }
            }
            RaycastHit[] back = Physics.RaycastAll(currentSelector.transform.position, -currentSelector.transform.forward, 100, selectorMask);
            for (int i = 0; i < back.Length; i++)
            {
                if (back[i].transform.GetComponent<SelectBox>().direction == currentSelector.transform.GetComponent<SelectBox>().direction)
                {
                    backTransform = back[i].transform;
                    backTransform.DOKill();
                    backOrigin = backTransform.position;
                    // Only the last back hit runs the callback and resets the shared state. Earlier
                    // hits just release their own boxes, so both happen once.
                    if (i == back.Length - 1)
                    {
                        backTransform.DOMove(backTransform.position + currentSelector.transform.forward * 0.5f, rotSpeed * 0.5f).OnComplete(() => {
                            if (callback != null)
                                callback();
                            seperated = false;
                            selections.ReleaseChildren();
                            backTransform.GetComponent<SelectBox>().ReleaseChildren();
                            currentSelector.GetComponent<MeshRenderer>().enabled = false;
                            currentSelector = null;
                            moving = false;
                            origAngle = 0;
                            origAngleSet = false;
                            // Combat connections are rescanned in Encounter mode only after the
                            // cubes have been released.
                            if (TurnManager.Mode == TurnManager.GameMode.Encounter)
                            {
                                CombatConnections.instance.ScanConnections();
                            }
                        });
                    }
                    else
                    {
                        backTransform.DOMove(backTransform.position + currentSelector.transform.forward * 0.5f, rotSpeed * 0.5f).OnComplete(() => {
                            backTransform.GetComponent<SelectBox>().ReleaseChildren();
                            if (TurnManager.Mode == TurnManager.GameMode.Encounter)
                            {
                                CombatConnections.instance.ScanConnections();
                            }
                        });
                    }
                }
            }
        }
        else
        {
            currentSelector.transform.DOKill();
            currentSelector.transform.DOMove(selectorOrigin, 0.25f).OnComplete(() => {
                if (callback != null)
                    callback();
                seperated = false;
                selections.ReleaseChildren();
                currentSelector.GetComponent<MeshRenderer>().enabled = false;
                currentSelector = null;
                moving = false;
                origAngle = 0;
                origAngleSet = false;
                if (TurnManager.Mode == TurnManager.GameMode.Encounter)
                {
                    CombatConnections.instance.ScanConnections();
                }
            });
        }
        // In the tutorial, returning a slice at step 2 advances to the next step.
        if(TurnManager.Mode == TurnManager.GameMode.Tutorial)
        {
            if(TutorialManager.instance.index == 2)
            {
                TutorialManager.instance.IncrementTutorial();
            }
        }
        ToggleArrowsOff();
    }
}
