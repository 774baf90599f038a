/*
 * Turns a ratio of current to maximum health into visuals: Draw sets an Image's fill amount, and
 * SetShaderParams writes the ratio to the material's _Width and a color to _Color. Health 250 of
 * 1000 fills a quarter of the bar.
 */
using UnityEngine;
using UnityEngine.UI;

public class HealthBarDrawer : MonoBehaviour
{
    public static string HealthBarName = "HealthBar";
    public static string BossHealthBarName = "BossHealthBar";

    public void Draw(Image healthBar, float currentHealth, float health)
    {
        healthBar.fillAmount = currentHealth / health;
    }

    public void SetShaderParams(Renderer rend, float currentHealth, float health, Color color)
    {
        var val = currentHealth / health;
        rend.material.SetFloat("_Width", val);
        rend.material.SetColor("_Color", color);
    }

    public void SetShaderAlpha(Renderer rend, Color color)
    {
        rend.material.SetColor("_Color", color);
    }
}
