/// <summary>
/// Carries three upper limits together in one packet: maxEnergy, maxBlocks and maxGems, all ints.
/// </summary>
public class SetMaxAmountPacket : SerializablePacket
{
    public int maxEnergy;
    public int maxBlocks;
    public int maxGems;

    public SetMaxAmountPacket(int maxEnergy, int maxBlocks, int maxGems)
    {
        this.maxEnergy = maxEnergy;
        this.maxBlocks = maxBlocks;
        this.maxGems = maxGems;
    }


}
