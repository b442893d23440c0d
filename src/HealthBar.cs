using UnityEngine;

/// <summary>
/// A unit's health, on a child of the unit. The bar's x scale is the share of health left; at 0
/// the unit dies.
/// </summary>
public class HealthBar : MonoBehaviour
{
    public int currentHealth;
    public int maxHealth;
    /// <summary>
    /// Set once health has been given, so the unit's Start keeps a health written before it.
    /// </summary>
    public bool initialized;

    public void UpdateHealthBar()
    {
        transform.localScale = new Vector3((float)currentHealth / maxHealth, 1, 1);
    }

    public void Damage(int damage)
    {
        Unit unit = GetComponentInParent<Unit>();
        currentHealth -= damage;
        if (currentHealth < 0)
            currentHealth = 0;
        DamageText.DisplayDamage(damage, unit.transform);
        UpdateHealthBar();
        if (currentHealth == 0)
            unit.Die();
    }

    public void ShowHealthBar()
    {
        ToggleRenderers(true);
    }

    public void HideHealthBar()
    {
        ToggleRenderers(false);
    }

    void ToggleRenderers(bool shown)
    {
        foreach (Renderer rend in GetComponentsInChildren<Renderer>())
        {
            rend.enabled = shown;
        }
    }
}
