/// <summary>
/// Carries the current round number as an int.
/// </summary>
public class SetRoundPacket : SerializablePacket
{

    public int round;

    public SetRoundPacket(int round)
    {
        this.round = round;
    }
}
