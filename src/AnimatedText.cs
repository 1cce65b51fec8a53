using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A title line on the Text beside it.
/// </summary>
public class AnimatedText : MonoBehaviour
{
    public Color color
    {
        get { return GetComponent<Text>().color; }
        set { GetComponent<Text>().color = value; }
    }

    public void setText(string text)
    {
        GetComponent<Text>().text = text;
    }
}
