using UnityEngine;

public class CardObject : MonoBehaviour
{
    public void UpdateDisplay()
    {
    }

    public void updateElement(Card card)
    {
    }
}
