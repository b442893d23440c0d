/*
 * Fades a renderer's material and an optional canvas image between opaque and clear with DOTween.
 * Awake stores both in statics, snaps them to opaque and, if autoFade is set, clears them over one
 * second. The static ManualFadeIn and FadeOut use the objects from the latest Awake.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class FadeIn : MonoBehaviour
{
    public bool autoFade = true;
    public static Renderer rend;
    public Image canvasImage;
    private static Image CanvasImage;

    public void Awake()
    {
        CanvasImage = canvasImage;
        rend = GetComponent<Renderer>();
        rend.material.DOFade(1, 0f);
        if (CanvasImage != null) { CanvasImage.DOFade(1, 0f); }
        if (autoFade)
        {
            if (CanvasImage != null) { CanvasImage.DOFade(0, 1f); }
            rend.material.DOFade(0, 1f);
        }
    }

    public static void ManualFadeIn(System.Action callback)
    {
        if (CanvasImage != null) { CanvasImage.DOFade(0, 1f); }
        // The image fades in parallel over the same second, and the callback fires when the
        // material tween completes.
        rend.material.DOFade(0, 1f).OnComplete(()=>
        {
            callback();
        });
    }

    public static void FadeOut(System.Action callback)
    {
        if (CanvasImage != null) { CanvasImage.DOFade(1, 1f); }
        rend.material.DOFade(1, 1f).OnComplete(() =>
        {
            callback();
        });
    }
}
