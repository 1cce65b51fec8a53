/*
 * Scene-wide registry of prefabs and parent transforms for lobby lists, chat, units and board
 * effects, reached through the static current reference. The first instance to wake claims
 * current, and later ones remove their own component.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class Objects : MonoBehaviour {
    /// <summary>
    /// Set in Awake; other code reads prefabs through it, for example the card effect spawners.
    /// </summary>
    public static Objects current;

    //Lobby
    public Transform card_parent;
    public GameObject card_object;

    public Transform userinfo_parent;
    public GameObject userinfo_object;

    public Transform mapEntry_parent;
    public GameObject mapEntry_object;

    public Transform deckEntry_parent;
    public GameObject deckEntry_object;

    public Transform start_button;

    public GameObject chat_object;
    public Transform chat_parent;
    public ChatInputField chatbox_object;

    public GameObject unitObject;
    public GameObject dyingUnitObject;
    public GameObject crownObject;
    public GameObject flagObject;

    public GameObject cardEffect;

    public GameObject rangeEffect;

    public GameObject numberEffect;

    void Awake() {
        //Force only one Instance
        if (current != null) {
            // Destroy(this) removes only this component and leaves its GameObject in the scene.
            Destroy(this);
        } else {
            current = this;
        }
    }
}
