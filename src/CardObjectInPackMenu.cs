using UnityEngine;

public class CardObjectInPackMenu : MonoBehaviour
{
    public void updateElement(Deck.DeckCard card)
    {
    }
}
