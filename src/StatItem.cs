using UnityEngine;
/// <summary>
/// Stat item contains information, see <see cref="StatisticsCamera"/> &lt;predefinedStat&gt;
/// </summary>
/// <remarks>
/// Stat item contains name, value and a translucent stripe for the background to differentiate values.
/// </remarks>
public class StatItem : MonoBehaviour
{
    public exSpriteFont Name;
    public exSpriteFont Value;
    public GameObject Stripe;

    public void Set(string statName, int value, bool striped)
    {
        Name.text = statName;
        // "N0" adds group separators by the current culture, for example 12345 shows as "12,345".
        Value.text = value.ToString("N0");

        Name.Commit();
        Value.Commit();

        // The caller alternates striped to shade every other row.
        Stripe.SetActive(striped);
    }
}
