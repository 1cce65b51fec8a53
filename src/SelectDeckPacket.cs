/// <summary>
/// Carries the id of one chosen deck as an int.
/// </summary>
public class SelectDeckPacket : SerializablePacket
{
    public int deckId;

    public SelectDeckPacket(int deckId)
    {
        this.deckId = deckId;
    }
}
