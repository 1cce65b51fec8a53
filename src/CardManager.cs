using System.Collections.Generic;
using UnityEngine;

public class CardManager : MonoBehaviour
{
    public static CardManager current;

    public Dictionary<int, Card> all_cards = new Dictionary<int, Card>();
    public AttackEffect[] attackEffects;
    public CardObject cardObject;
    public Transform cardPanel;
    public CardObject selectedCard;

    void Awake()
    {
        current = this;
    }

    public static Texture2D LoadTexture(string path)
    {
        return null;
    }

    public Sprite imageFromDirection(byte directions)
    {
        return null;
    }

    public void syncCards(int[] cards)
    {
    }
}
