using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// One card shown: in the hand at index (clicking it selects it), or as a preview (index -1).
/// </summary>
public class CardObject : MonoBehaviour, IPointerClickHandler
{
    public Text cardName, attack, defense;
    public Image image;
    public GameObject selectedMarker;
    public int index = -1;

    public void updateElement(Card card)
    {
        cardName.text = card.CardName;
        image.sprite = card.MonsterImage;
        attack.text = card.attack + "";
        defense.text = card.defense + "";
    }

    /// <summary>
    /// ClientController.selected_card is a position in the hand.
    /// </summary>
    public void UpdateDisplay()
    {
        selectedMarker.SetActive(index >= 0 && index == ClientController.current._selected_card);
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        if (index < 0)
            return;
        ClientController.current.selected_card = index;
        CardManager.current.selectedCard = this;
        foreach (CardObject card in CardManager.current.cardPanel.GetComponentsInChildren<CardObject>())
            card.UpdateDisplay();
    }
}
