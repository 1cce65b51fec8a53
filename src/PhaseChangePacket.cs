/// <summary>
/// Carries the new phase as a bare int with no range check.
/// </summary>
public class PhaseChangePacket : SerializablePacket
{
    public int phase;

    public PhaseChangePacket(int phase)
    {
        this.phase = phase;
    }
}
