/// <summary>
/// Carries the hand limit, maxCards, as one int.
/// </summary>
public class TooMuchCardsInHandPacket : SerializablePacket
{
    public int maxCards;

    public TooMuchCardsInHandPacket(int maxCards)
    {
        this.maxCards = maxCards;
    }
}
