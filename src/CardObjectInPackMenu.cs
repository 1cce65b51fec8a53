/*
 * Shows a deck entry's card name and image, looked up by card_id in CardManager's loaded card
 * list.
 */
using UnityEngine;
using UnityEngine.UI;

public class CardObjectInPackMenu : MonoBehaviour
{
    public Text cardName;
    public Image cardImage;

    public void updateElement(Deck.DeckCard card)
    {
        Card c = CardManager.current.all_cards[card.card_id];
        cardName.text = c.CardName;
        cardImage.sprite = c.MonsterImage;
    }
}
