/// <summary>
/// Carries one int, the number of coins received.
/// </summary>
public class GiveCreditsPacket : SerializablePacket
{
    public int receivedCoins;

    public GiveCreditsPacket(int receivedCoins)
    {
        this.receivedCoins = receivedCoins;
    }


}
