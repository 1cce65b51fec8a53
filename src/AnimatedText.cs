using UnityEngine;

public class AnimatedText : MonoBehaviour
{
    public Color color = Color.white;

    public void setText(string text)
    {
    }
}
