/*
 * Damages each unit on a trap's target tiles when Activate runs, rolling base damage plus or minus
 * variance per hit; the base class targets no tiles, so Activate does nothing unless
 * GetTargetTiles is overridden.
 */
using UnityEngine;
using DG.Tweening;

public class Trap : MonoBehaviour
{
    RubricTile assignedTile;
    public int damage;
    public int variance;
    public int frequency;

    public void AssignTile(RubricTile tile)
    {
        assignedTile = tile;
        tile.assignedObstacle = gameObject;
    }

    public void HighlightTargetTiles(bool enabled)
    {
    }

    public void Activate()
    {
        RubricTile[] targets = GetTargetTiles();

        for (int i = 0; i < targets.Length; i++)
        {
            if(targets[i].assignedUnit != null)
            {
                Damage(targets[i].assignedUnit);
            }
        }
    }

    void Damage(Unit target)
    {
        Selector.PlayHitSound();
        SpecialEffects.instance.PlayClouds(target.transform);
        // The upper bound is exclusive, so variance + 1 keeps the spread symmetric: damage 10 with
        // variance 2 deals 8 to 12.
        target.GetComponentInChildren<HealthBar>().Damage(damage + UnityEngine.Random.Range(-variance, variance + 1));
        target.transform.DOComplete();
        target.transform.DOShakePosition(0.33f, 0.2f, 30).OnComplete(() =>
        {
        });
    }

    public virtual RubricTile[] GetTargetTiles()
    {
        return new RubricTile[0];
    }
}
