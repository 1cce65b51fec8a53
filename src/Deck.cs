/*
 * Holds a deck as an id, a name, an optional hero card id and card entries of id and amount, and
 * parses or formats these as tab-separated text.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class Deck {

    [Serializable]
    public class DeckCard {
        /// <summary>
        /// Defaults to -1 until an entry is parsed.
        /// </summary>
        public int card_id = -1;
        public int card_amount;
        
        /// <summary>
        /// Parses entries shaped like "12x3" (id 12, amount 3); a different number of 'x' parts or
        /// a non-numeric part returns null instead of throwing.
        /// </summary>
        public static DeckCard fromString(string str) {
            string[] split = str.Split('x');
            try {
                if (split.Length == 2)
                    return new DeckCard(){ card_id = int.Parse(split[0]), card_amount = int.Parse(split[1])};
            } catch { }
            return null;
        }

        public override string ToString() {
            return card_id + "x" + card_amount;
        }
    }

    public int id = 0;
    public string deck_name = "Empty Slot";
    public int hero_card = -1;
    public List<DeckCard> cards = new List<DeckCard>();

    public override string ToString() {
        string cardstring = "";
        foreach (DeckCard card in cards) {
            // Each entry gets a leading tab, so the id, name and entries come out as one
            // tab-separated line.
            cardstring += "\t" + card.ToString();
        }
        return id+"\t"+deck_name+cardstring;
    }
    
    public static Deck fromString(string str) {
        string[] split = str.Split('\t');
        try {
            if (split.Length >= 3) {
                Deck deck = new Deck();
                deck.id = int.Parse(split[0]);
                deck.deck_name = split[1];
                // The third field holds card entries separated by newlines, and unparsable entries
                // are skipped.
                string[] cards = split[2].Split('\n');
                foreach (string cardstr in cards) {
                    DeckCard card = DeckCard.fromString(cardstr);
                    if (card != null)
                        deck.cards.Add(card);
                }
                // A fourth field, when present, is the hero card id; a bad value falls back to -1
                // rather than discarding the deck.
                if (split.Length >= 4) {
                    try {
                        deck.hero_card = int.Parse(split[3]);
                    } catch { 
                        deck.hero_card = -1;
                    }
                }
                return deck;
            }
        } catch {}
        // Fewer than three fields or a non-numeric id gives null.
        return null;
    }

    /// <summary>
    /// Sums the amounts, so entries 5x2 and 7x3 count as 5 cards.
    /// </summary>
    public int countCards() {
        int counter = 0;
        foreach (DeckCard card in cards) {
            counter += card.card_amount;
        }
        return counter;
    }
}
