using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// The card list read from data/cards.json at start, the attack effects and the hand.
/// </summary>
public class CardManager : MonoBehaviour
{
    public static CardManager current;

    public Dictionary<int, Card> all_cards = new Dictionary<int, Card>();
    public List<AttackEffect> attackEffects = new List<AttackEffect>();
    public CardObject cardObject;
    public Transform cardPanel;
    public CardObject selectedCard;

    [Serializable]
    class CardList
    {
        public List<Card> cards;
    }

    void Awake()
    {
        current = this;
        foreach (Card card in JsonUtility.FromJson<CardList>(File.ReadAllText("data/cards.json")).cards)
        {
            // Card art is a blank placeholder.
            card.MonsterImage = placeholder("card " + card.id);
            all_cards[card.id] = card;
        }
    }

    static Sprite placeholder(string name)
    {
        Texture2D texture = new Texture2D(16, 16);
        // Opaque white: a trap's range ring takes the most used colour of its card's image.
        Color32[] pixels = texture.GetPixels32();
        Array.Fill(pixels, new Color32(255, 255, 255, 255));
        texture.SetPixels32(pixels);
        Sprite sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f), 16f);
        sprite.name = name;
        return sprite;
    }

    public static Texture2D LoadTexture(string path)
    {
        Texture2D texture = new Texture2D(2, 2);
        texture.LoadImage(File.ReadAllBytes(path));
        return texture;
    }

    /// <summary>
    /// A placeholder image for a set of directions (a bit per direction).
    /// </summary>
    public Sprite imageFromDirection(byte directions)
    {
        return placeholder("directions " + directions);
    }

    /// <summary>
    /// The hand shows one card per id, in order.
    /// </summary>
    public void syncCards(int[] cards)
    {
        foreach (Transform old in cardPanel)
            Destroy(old.gameObject);
        ClientController.current.cards = new List<int>(cards);
        for (int i = 0; i < cards.Length; i++)
        {
            CardObject card = Instantiate(Objects.current.card_object, cardPanel).GetComponent<CardObject>();
            card.index = i;
            card.updateElement(all_cards[cards[i]]);
            card.UpdateDisplay();
        }
    }
}
