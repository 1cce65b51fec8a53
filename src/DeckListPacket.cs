/*
 * Lists decks in one packet, each with an id, a name, a hero card and a card count.
 */
using System.Collections.Generic;
using System;

public class DeckListPacket : SerializablePacket
{

    /// <summary>
    /// [Serializable] is needed so JsonUtility includes the Deck entries of the decks list; Deck
    /// has no constructor and its fields are set directly.
    /// </summary>
    [Serializable]
    public class Deck
    {
        public int id;
        public string deckName;
        public int heroCard;
        public int cardCount;
    }
    public List<Deck> decks;

    public DeckListPacket(List<Deck> decks)
    {
        this.decks = decks;
    }
}
