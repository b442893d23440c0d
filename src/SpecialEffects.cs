/*
 * Gives global access to two shared particle systems, moving each onto a target's position and
 * rotation before emitting gold or playing clouds.
 */
using UnityEngine;

public class SpecialEffects : MonoBehaviour
{
    public ParticleSystem clouds;
    public ParticleSystem gold;

    public static SpecialEffects instance;

    void Awake()
    {
        instance = this;
    }

    public void PlayGold(Transform target, int goldCount = 20)
    {
        gold.transform.position = target.position;
        gold.transform.rotation = target.rotation;
        // Each call emits its own burst.
        gold.Emit(goldCount);
    }

    public void PlayClouds(Transform target)
    {
        clouds.transform.position = target.position;
        clouds.transform.rotation = target.rotation;
        clouds.Play();
    }
}
