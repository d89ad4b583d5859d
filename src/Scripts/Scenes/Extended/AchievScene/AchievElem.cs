/*
 * Fills one achievement card with its title, description and percent label, and sizes a coloured
 * progress bar by that percent.
 */
using UnityEngine;
using TMPro;

public class AchievElem : MonoBehaviour
{
    [SerializeField]
    private TextMeshPro titleTMP;
    [SerializeField]
    private TextMeshPro descTMP;
    [SerializeField]
    private TextMeshPro percentTMP;
    [SerializeField]
    private SpriteRenderer pasekRenderer;

    public void setAchievData(string title, string desc, int percent)
    {
        titleTMP.text = title;
        descTMP.text = desc;
        // A percent of 75 is shown as "75%".
        percentTMP.text = percent + "%";
    }

    // pasek (progress bar) grows from nothing at 0% to its full width at 100%
    public void setPasek(int percent, Color color)
    {
        pasekRenderer.color = color;
        Vector3 scale = pasekRenderer.transform.localScale;
        // For example, 50 gives an x scale of 0.5, while the y and z scales keep their current
        // values.
        scale.x = percent / 100f;
        pasekRenderer.transform.localScale = scale;
    }
}
