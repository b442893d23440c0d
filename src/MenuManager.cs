using DG.Tweening;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Handle all traffic on the main menu.
/// </summary>
public class MenuManager : MonoBehaviour
{
    #region Variables
    /// <summary> The UI for the menus </summary>
    [SerializeField]
    public CanvasGroup group;

    /// <summary> The fade screen material </summary>
    [SerializeField]
    public Renderer fadeMat;

    /// <summary> The message box to hide after the player has played for the first time </summary>
    [SerializeField]
    public GameObject tutorialMessage;

    /// <summary> The continue button to disable until the player has made a save </summary>
    [SerializeField]
    public Button continueButton;

    /// <summary> The target scene to fade to </summary>
    string targetActive = "";
    #endregion //Variables

    #region MethodDefinitions
    /// <summary>
    /// Check whether the player should be prompted with the new dungeon menu tutorial.
    /// </summary>
    void Start()
    {
        // clear the fade
        fadeMat.material.DOFade(0f, 0f);

        // check the tutorial
        CheckTutorial();

        // check if a save file exits
        if (File.Exists(Path.Combine(Application.persistentDataPath, "saveData.cube")))
        {
            // enable continue button
            continueButton.interactable = true;
        }
    }

    /// <summary>
    /// Check if the player has already seen the dungeon select tutorial.
    /// </summary>
    void CheckTutorial()
    {
        // hide the tutorial panel by default
        tutorialMessage.GetComponent<CanvasGroup>().alpha = 0;

        // check whether they have seen it already
        if (PlayerPrefs.GetString("TutorialComplete") == "true")
        {
            HideTutorial();
        }
        else
        {
            // prompt a first-time player
            tutorialMessage.GetComponent<CanvasGroup>().alpha = 1;
        }
    }
    #endregion //MethodDefinitions

    #region ButtonCallbacks
    /// <summary>
    /// A callback on a button in the main menu scene. Hide the tutorial display and save the key value in prefs.
    /// </summary>
    public void HideTutorial()
    {
        // Stored as the string "true", so anything reading this key must compare it as a string.
        PlayerPrefs.SetString("TutorialComplete", "true");
        tutorialMessage.SetActive(false);
    }

    public void GoToTutorial()
    {
        // mark the tutorial as complete
        PlayerPrefs.SetString("TutorialComplete", "true");

        // hide the UI
        group.DOFade(0f, 1f);

        // fade to black
        fadeMat.material.DOFade(1f, 1f).OnComplete(() =>
        {
            // load the tutorial scene
            SceneManager.LoadScene("Tutorial");

            // load the base scene additively
            SceneManager.LoadScene("Base", LoadSceneMode.Additive);


            // save the target active scene
            targetActive = "Tutorial";
        });
    }

    /// <summary> Load the versus scene with the fade animation </summary>
    public void LoadVersus()
    {
        // hide UI
        group.DOFade(0f, 1f);

        // fade to black 
        fadeMat.material.DOFade(1f, 1f).OnComplete(() =>
        {
            // load the versus scene
            SceneManager.LoadScene("Versus");

            // load the base additively
            SceneManager.LoadScene("Base", LoadSceneMode.Additive);

            // save the target active scene
            targetActive = "Versus";
        });
    }

    /// <summary> Load the survival scene with the fade animation </summary>
    public void LoadSurvival()
    {
        // hide UI
        group.DOFade(0f, 1f);

        // fade to black
        fadeMat.material.DOFade(1f, 1f).OnComplete(() =>
        {
            // load the survival scene
            SceneManager.LoadScene("Survival");

            // load the base additively
            SceneManager.LoadScene("Base", LoadSceneMode.Additive);

            // save the target scene
            targetActive = "Survival";
        });
    }

    /// <summary>
    /// Loads only the dungeon menu scene, with no additive Base scene, unlike the other modes.
    /// </summary>
    public void LoadAdventureMenu()
    {
        // hide UI
        group.DOFade(0f, 1f);

        // fade to black 
        fadeMat.material.DOFade(1f, 1f).OnComplete(() =>
        {
            // load the adventure scene
            SceneManager.LoadScene("DungeonMenu");

            // save the target scene
            targetActive = "DungeonMenu";
        });
    }

    /// <summary> Continue an exisiting modular dungeon crawler game. Leads to Base Scene.</summary>
    public void ContinueGame()
    {
        // setup the save data
        SaveLoadSystem.LoadGame();

        // fade out
        group.DOFade(0f, 1f);

        // fade to black
        fadeMat.material.DOFade(1f, 1f).OnComplete(() =>
        {
            // load the scene
            SceneManager.LoadScene("Base");
        });
    }

    /// <summary> Begin a new modular dungeon crawler game. Leads to Base Scene.</summary>
    public void LoadNewGame()
    {
        // fade out
        group.DOFade(0f, 1f);

        // fade to black
        fadeMat.material.DOFade(1f, 1f).OnComplete(() =>
        {
            // load the scene
            SceneManager.LoadScene("Base");
        });
    }

    #endregion  //ButtonCallbacks
}
