using UnityEngine;

/// <summary>
/// Tracks which cube face is selected and steps through the faces in a ring.
/// </summary>
public class MenuSelector : MonoBehaviour
{
    #region Variables
    // the camera movement to subscribe to 
    [SerializeField]
    public CameraMovement cameraController;

    // the menu selections. all faces of the cube
    [SerializeField]
    public MenuSelection[] selections;

    // the current index, used to skip through a list of camera-->view transitions
    int index;

    // access to singleton
    public static MenuSelector instance;

    /// <summary>
    /// Set by MenuSelection.CheckIfUpward; null until some face has pointed upward, and Select
    /// would fail before then.
    /// </summary>
    public MenuSelection currentSelector;
    #endregion //Variables

    #region MethodDefinitions
    /// <summary> Set the singleton reference </summary>
    void Start()
    {
        // set the instance
        instance = this;
        cameraController.onRotate.AddListener(CheckCameraMovement);
    }

    void OnMouseUpAsButton()
    {
        Select();
    }

    /// <summary> Called when the player looks directly at one fo the menu selecctors. Triggers whatever is in the inspector field for that face. </summary>
    void Select()
    {
        // call the current selectors select
        currentSelector.Select();
    }

    /// <summary> Used as a callback to return the direction moved. </summary>
    void CheckCameraMovement(int direction)
    {
        // rotates faces the wrong way on screen... oops
        if (direction < 0)
        {
            // Negative directions step the index down, and zero or positive step it up.
            MoveLeft();
        }
        else
        {
            MoveRight();
        }
    }

    void MoveLeft()
    {
        selections[index].ToggleTitle(false);
        // The index wraps around, so with 4 faces moving left from 0 goes to 3.
        index--;

        if (index < 0)
        {
            index = selections.Length - 1;
        }

        selections[index].ToggleTitle(true);
    }

    void MoveRight()
    {
        selections[index].ToggleTitle(false);
        index++;
        // Moving right from the last index wraps back to 0.
        if (index > selections.Length - 1)
        {
            index = 0;
        }
        selections[index].ToggleTitle(true);
    }

    #endregion //MethodDefinitions
}
