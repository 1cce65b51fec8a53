using UnityEngine;
using UnityEngine.EventSystems;

public class CardReveal : MonoBehaviour, IPointerClickHandler
{
    public bool clicked;
    // Covers the card while it lies face down.
    public GameObject back;
    public AudioSource revealSound;

    // Face down again each time its panel opens.
    void OnEnable()
    {
        clicked = false;
        back.SetActive(true);
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        if (clicked) return;
        clicked = true;
        back.SetActive(false);
        revealSound.Play();
    }
}
