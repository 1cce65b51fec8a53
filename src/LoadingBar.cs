using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A bar filled to value of max, with the numbers beside it.
/// </summary>
public class LoadingBar : MonoBehaviour
{
    public Image fill;
    public Text text;

    public void setPercentage(float value, float max)
    {
        fill.fillAmount = max > 0 ? Mathf.Clamp01(value / max) : 0;
        text.text = value + " / " + max;
    }
}
