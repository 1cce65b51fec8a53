/// <summary>
/// Carries an int array of cards; the constructor stores the caller's array itself, not a copy.
/// </summary>
public class CardSyncPacket : SerializablePacket
{
    public int[] cards;
    public CardSyncPacket(int[] cards)
    {
        this.cards = cards;
    }
}
