/// <summary>
/// Carries one energy value as an int to set.
/// </summary>
public class SetEnergyPacket : SerializablePacket
{
    public int energy;

    public SetEnergyPacket(int energy)
    {
        this.energy = energy;
    }
}
