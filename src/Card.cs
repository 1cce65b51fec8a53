using System;
using UnityEngine;

/// <summary>
/// One card of the card list (data/cards.json). Angles are direction bit masks: bit n is n x 45 degrees clockwise from +z.
/// </summary>
[Serializable]
public class Card
{
    public int id;
    public string CardName;
    public CardType cardType;
    public Sprite MonsterImage;
    public int attack;
    public int defense;
    public int attackRange;
    public int movementRange;
    public byte attackAngles;
    public byte movementAngles;
    public string attackEffect;
    public int trapModifier;
    public int trapRange;
}
