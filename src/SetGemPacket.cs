/// <summary>
/// Carries one gems count as an int to set.
/// </summary>
public class SetGemPacket : SerializablePacket
{

    public int gems;

    public SetGemPacket(int gems)
    {
        this.gems = gems;
    }
}
