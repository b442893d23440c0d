/*
 * Runs a tutorial overlay of several steps. Each step's text fades in on a child CanvasGroup, a
 * tap fades it out, and the next step appears half a second later with its matching image. Start
 * sets the shared instance, finds the child fader and text, and shows step 0, so it must run
 * first. Only step 0 and steps 4 onward advance on a tap, while steps 1 to 3 wait for
 * IncrementTutorial. Reaching step 4 spawns one enemy, and moving past the last step loads the
 * MainMenu scene.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class TutorialManager : MonoBehaviour
{
    private CanvasGroup fader;
    private Text tutorialText;

    public string[] tutorialSteps = new string[] {
        "Welcome to Rubric Knights",
        "The camera can be rotated by swiping with two fingers, try doing so now",
        "The cube can be pulled apart then rotated by the arrows",
        "Units can be moved by tapping on them then an adjacent tile",
        "Attack on enemies by tapping the unit again then tapping the enemy's tile",
        "Some Units attack differently than others, Mages can only attack diagonally, while Scout can attack around corners.",
        "This completes the Rubric Knights tutorial! Hope you enjoy the game!"
    };
    /// <summary>
    /// Current position in tutorialSteps; it also picks the matching entry of tutorialSprites, so
    /// the two arrays are read with the same index.
    /// </summary>
    public int index;
    /// <summary>
    /// Becomes true only when the fade-in tween finishes, so taps made during a fade-in are
    /// ignored.
    /// </summary>
    private bool displayed;

    public static TutorialManager instance;

    public GameObject enemyPrefab;
    public Image[] tutorialSprites;
    // Start is called before the first frame update
    void Start()
    {
        instance = this;
        fader = GetComponentInChildren<CanvasGroup>();
        tutorialText = GetComponentInChildren<Text>();
        index = 0;
        DisplayMessage(tutorialSteps[index]);

        //disable tutorial images by default and enable if conditions are met
        for (int x = 0; x < tutorialSprites.Length; x++)
        {
            if (tutorialSprites[x] != null)
            {
                tutorialSprites[x].enabled = false;
                if (tutorialSprites[x].transform.childCount > 0)
                    tutorialSprites[x].transform.GetChild(0).GetComponent<Image>().enabled = false;
            }
        }
    }

    // Update is called once per frame
    void Update()
    {
        // HideMessage clears displayed at once, so a second tap during the fade-out does nothing.
        if (displayed && Input.GetMouseButtonDown(0))
            HideMessage();
    }

    public void IncrementTutorial()
    {
        StartCoroutine(Increment());
    }
    IEnumerator Increment()
    {
        yield return new WaitForSeconds(0.5f);

        // FinishTutorial runs only if index is already past the step count; the usual exit is the
        // check after the increment.
        if(index > tutorialSteps.Length)
        {
            FinishTutorial();
            yield break;
        }

        index++;
        // Step 4 is the attack step, so the enemy is placed before its text appears.
        if (index == 4)
            SpawnTutorialEnemy();

        // With seven steps, advancing from index 6 gives 7, and the menu loads instead of a
        // message.
        if (index >= tutorialSteps.Length)
        {
            UnityEngine.SceneManagement.SceneManager.LoadScene("MainMenu");
            yield break;
        }

        //disable tutorial images by default and enable if conditions are met
        for (int x = 0; x < tutorialSprites.Length; x++)
        {
            if (tutorialSprites[x] != null)
            {
                tutorialSprites[x].enabled = false;
                if (tutorialSprites[x].transform.childCount > 0)
                    tutorialSprites[x].transform.GetChild(0).GetComponent<Image>().enabled = false;
            }
        }
        // Every image was hidden above, so only the current step's image and its first child
        // become visible.
        if (tutorialSprites[index] != null)
        {
            tutorialSprites[index].enabled = true;
            if (tutorialSprites[index].transform.childCount > 0)
                tutorialSprites[index].transform.GetChild(0).GetComponent<Image>().enabled = true;
        }

        DisplayMessage(tutorialSteps[index]);
    }
    void SpawnTutorialEnemy()
    {
        RubricTile[] tiles = CubeManager.instance.GetOpenTiles(false);
        for (int x = 0; x < tiles.Length; x++)
        {
            // Uses the first assignable open tile and stops after one spawn; if no tile qualifies,
            // no enemy is created.
            if (tiles[x].Assignable())
            {
                Transform tileT = tiles[x].transform;

                // The enemy is placed 0.85 units along the tile's up axis and takes the tile's
                // rotation.
                Instantiate(enemyPrefab, tileT.position + (tileT.up * 0.85f), tileT.rotation);
                return;
            }
        }
    }
    void FinishTutorial()
    {
        UnityEngine.SceneManagement.SceneManager.LoadScene("MainMenu");
    }

    void DisplayMessage(string message)
    {
        tutorialText.text = message;

        fader.DOFade(1, 0.5f).OnComplete(() => displayed = true); 
    }

    public void HideMessage()
    {
        // Runs after the fade-out ends: at index 0 or at 4 and above, a tap advances the tutorial,
        // so tapping step 0 shows step 1 about a second later.
        fader.DOFade(0, 0.5f).OnComplete(() => { if (index == 0 || index >= 4)
                IncrementTutorial(); } );
        displayed = false;
    }
}
