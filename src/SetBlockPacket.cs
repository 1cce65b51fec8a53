/// <summary>
/// Carries one blocks count as an int to set.
/// </summary>
public class SetBlockPacket : SerializablePacket
{

    public int blocks;

    public SetBlockPacket(int blocks)
    {
        this.blocks = blocks;
    }
}
