using DG.Tweening;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.U2D;
using UnityEngine.UI;

/// <summary>
/// 3D Cube representation of the main menu.
/// </summary>
public class MenuCube : MonoBehaviour
{
    #region Variables
    // used to hide the 3d portion of the UI 
    [SerializeField]
    public CanvasGroup menu_ui;

    // store original position for resetting
    Vector3 origPosition;

    // access to the main menu at any point
    public static MenuCube instance;

    // easing style for animation
    Ease easing = Ease.InOutCirc;
    #endregion //Variables

    #region MethodDefinitions
    /// <summary> Store the original position and get a reference to the singleton. Set the anchor on the dungeon master. </summary>
    void Start()
    {
        // store instance
        instance = this;

        // store the original position
        origPosition = transform.position;
        
        // set the anchor in the dungeon master
        DungeonMaster.menuAnchor = transform;
    }

    /// <summary>
    /// Move the menu up off the camera for our panning effect.
    /// </summary>
    public void SlideOut(System.Action callback = null, float time = .75f)
    {
        // reset the position
        transform.position = origPosition;

        // slide the cube
        // to 50 units up
        transform.DOMove(origPosition + Vector3.up * 50f, time).SetEase(easing).OnComplete(() => {
            if (callback != null)
                callback();
        });
    }

    /// <summary>
    /// Move the 3d menu back to its base so you can move it out again.
    /// </summary>
    public void SlideIn(System.Action callback = null, float time = .75f)
    {
        // reset the position
        transform.position = origPosition - Vector3.up * 50f;

        // slide the cube
        // back up to its original position
        transform.DOMove(origPosition, time).SetEase(easing).OnComplete(() => {
            if (callback != null)
                callback();
        });
    }

    /// <summary>
    /// Toggle whether the 3D menu (2D) menu and raycasting are enabled.
    /// </summary>
    public void ToggleMenuUI(bool show)
    {
        // Alpha alone would leave hidden buttons still clickable, so raycasts and interaction are
        // switched off along with it.
        menu_ui.alpha = show ? 1f : 0f;
        menu_ui.blocksRaycasts = show;
        menu_ui.interactable = show;
    }
    #endregion //MethodDefinitions
}
