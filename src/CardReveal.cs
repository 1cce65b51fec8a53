using UnityEngine;
using UnityEngine.EventSystems;

public class CardReveal : MonoBehaviour
{
    public bool clicked;

    public void OnPointerClick(PointerEventData eventData)
    {
    }
}
