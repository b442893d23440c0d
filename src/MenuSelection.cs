using UnityEngine;
using UnityEngine.SceneManagement;
using DG.Tweening;
using UnityEngine.UI;
using TMPro;

/// <summary>
/// Used to specify what a face of the menu cube should do when selected.
/// </summary>
public class MenuSelection : MonoBehaviour
{
    #region Variables
    // scene names in current level, scenes in buildsettings must match these extact strings.
    // the first scene in the list is the one to load when a face is selected. It is OK to use the same scene twice in the array. 
    [SerializeField]
    string[] sceneNames;

    // used to hide the menu title so the user can navigate at first.
    TextMeshPro title;

    /// <summary>
    /// Tracks the last requested state so ToggleTitle starts a fade only when that state changes.
    /// </summary>
    bool titleEnabled;
    #endregion //Variables

    #region MethodDefinitions
    /// <summary> Get the menu title reference and hide its alpha. </summary>
    protected void Start()
    {
        // get the menu title
        title = GetComponentInChildren<TextMeshPro>();

        // Zero duration hides the title immediately, before the first frame.
        title.DOFade(0f, 0f);
    }

    /// <summary> Called every frame. Check if the menu cube is looking forward or upwards </summary>
    protected void Update()
    {
        // Runs on every face each frame; whichever face passes the check last in a frame becomes
        // the current selector.
        CheckIfUpward();
    }

    /// <summary> Have the title look back at the camera every frame. Prevents it looking like garbage when the camera moves. </summary>
    private void LateUpdate()
    {
        // if there is a title
        if (title != null)
        {
            // have it look back the way it came instead of researching the orientation.
            title.transform.LookAt(title.transform.position + transform.position - Camera.main.transform.position);
        }
    }

    private bool CheckIfUpward()
    {
        // A face counts as upward when its up axis is within 15 degrees of world up.
        if (Vector3.Angle(transform.up, Vector3.up) < 15f)
        { 
            MenuSelector.instance.currentSelector = this;
            ToggleTitle(true);
            return false;
        }
        ToggleTitle(false);
        // Both branches return false, so callers cannot use the result to tell whether the face is
        // upward.
        return false;
    }

    // Called by the menu selector when the player looks back at a face. Load the scene name set in the inspector for this face of the cube.
    public virtual void Select()
    {
        if (sceneNames == null || sceneNames.Length == 0)
        {
            return;
        }

        // Scenes load only after the fade-out finishes, so the swap happens behind a black screen.
        FadeIn.FadeOut(() =>
        {
            // for each scene
            for (int i = 0; i < sceneNames.Length; i++)
            {
                // load that scene
                if (i == 0)
                {
                    // first scene is opaque
                    SceneManager.LoadScene(sceneNames[i], LoadSceneMode.Single);
                }
                else
                {
                    // subsequent scenes are additive
                    SceneManager.LoadScene(sceneNames[i], LoadSceneMode.Additive);
                }
            }
        });
        // fade to black and load second after its done. 
    }

    public void ToggleTitle(bool show)
    {
        if (show != titleEnabled)
        {
            titleEnabled = show;
            // The title fades over 0.2 seconds in either direction.
            title.DOFade(show ? 1f : 0f, 0.2f);
        }
    }
    #endregion //MethodDefinitions
}
