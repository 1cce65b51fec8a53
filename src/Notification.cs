/*
 * Slides a single notification panel into view with a text and an optional card picture, and
 * slides it out again after hideAfter seconds. The static showNotification methods drive the one
 * current instance. Update counts the time shown, and hovering the panel shows the full card when
 * one is attached.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class Notification : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    public Image image;
    public Text text;
    public Transform hidePos;
    public Transform showPos;
    [Range(0, 30)]
    public float hideAfter = 15;
    static Notification current = null;
    /// <summary>
    /// The card shown in the current notification, or -1 when it has none.
    /// </summary>
    static int current_card_id = -1;
    /// <summary>
    /// Seconds the panel has been shown; -1 means the hide transition has started and counting has
    /// stopped.
    /// </summary>
    float time = 0;

    private void Awake()
    {
        // A later copy destroys its whole game object, leaving current on the first.
        if (current != null)
        {
            Destroy(gameObject);
            return;
        }

        current = this;
    }

    private void Update()
    {
        if (time >= 0)
        {
            time += Time.deltaTime;
            if (time >= hideAfter)
            {
                time = -1;
                Transition.addToObject(gameObject, Transition.Type.LINEAR, hidePos.localPosition, 200);
            }
        }
    }

    public static void showNotification (string text)
    {
        // Passes -1 as the card id, which takes the no-card branch unless the card table holds
        // that key.
        showNotification(-1, text);
    }

    public static void showNotification(int card_id, string text)
    {
        if (CardManager.current.all_cards.ContainsKey(card_id))
        {
            Card c = CardManager.current.all_cards[card_id];
            current.image.sprite = c.MonsterImage;
            current_card_id = card_id;
        }
        else
        {
            current.image.sprite = null;
            current_card_id = -1;
        }
        current.text.text = text;
        Transition.addToObject(current.gameObject, Transition.Type.LINEAR, current.showPos.localPosition, 200);
        // Restarting the clock at zero gives a new message the full hideAfter time.
        current.time = 0;
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        CardManager.current.cardObject.transform.gameObject.SetActive(false);
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        // The preview stays hidden when the notification has no card; leaving the panel hides it
        // either way.
        if (current_card_id != -1)
        {
            Card c = CardManager.current.all_cards[current_card_id];
            CardManager.current.cardObject.transform.gameObject.SetActive(true);
            CardManager.current.cardObject.updateElement(c);
        }
    }
}
