using UnityEngine;
using DG.Tweening;

/// <summary>
/// Controls UI that highlights specific UI elements in order to communicate their function.
/// </summary>
public class TutorialUI : MonoBehaviour
{
    /// <summary>
    /// Each guide is a CanvasGroup so it can fade and stop taking input as one unit.
    /// </summary>
    public CanvasGroup combatGuide, uiGuide, downtimeGuide;

    public static TutorialUI instance;
    // Start is called before the first frame update
    void Start()
    {
        instance = this;
    }

    /// <summary>
    /// Check the current floor type and toggle the appropriate tutorial.
    /// </summary>
    public void ShowTutorial()
    {
        //toggle tutorial for current scene
        if(DungeonMaster.instance.floor == DungeonMaster.FloorType.Campfire)
        {
            ToggleDowntimeTutorial(true);
        }else
        {
            ToggleCombatTutorial(true);
        }
    }
    
    /// <summary>
    /// Toggle the combat tutorial UI on or off depending on the <paramref name="enabled"/> parameter.
    /// </summary>
    /// <param name="enabled"></param>
    public void ToggleCombatTutorial(bool enabled)
    {
        combatGuide.DOFade(enabled ? 1 : 0, 0.5f);
        // Input state changes at once while alpha tweens over 0.5 s, so a guide being hidden stops
        // catching clicks right away.
        combatGuide.interactable = enabled;
        combatGuide.blocksRaycasts = enabled;
    }
    /// <summary>
    /// Toggle the UI tutorial on or off depending on the <paramref name="enabled"/> parameter.
    /// </summary>
    /// <param name="enabled"></param>
    public void ToggleUITutorial(bool enabled)
    {
        uiGuide.DOFade(enabled ? 1 : 0, 0.5f);
        uiGuide.interactable = enabled;
        uiGuide.blocksRaycasts = enabled;
    }
    /// <summary>
    /// Toggle the downtime tutorial on or off depending on the <paramref name="enabled"/> parameter.
    /// </summary>
    /// <param name="enabled"></param>
    public void ToggleDowntimeTutorial(bool enabled)
    {
        downtimeGuide.DOFade(enabled ? 1 : 0, 0.5f);
        downtimeGuide.interactable = enabled;
        downtimeGuide.blocksRaycasts = enabled;
    }
}
