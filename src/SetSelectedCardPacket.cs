/// <summary>
/// Carries the selected card as one int.
/// </summary>
public class SetSelectedCardPacket : SerializablePacket
{

    public int selectedCard;

    public SetSelectedCardPacket(int selectedCard)
    {
        this.selectedCard = selectedCard;
    }
}
