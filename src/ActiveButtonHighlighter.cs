using UnityEngine;

public class ActiveButtonHighlighter : MonoBehaviour
{
    public void HighlightButton(int index)
    {
    }
}
