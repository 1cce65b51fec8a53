/// <summary>
/// Carries one flag for whether the ready button is enabled.
/// </summary>
public class ReadyButtonPacket : SerializablePacket
{
    public bool readyButtonEnabled;

    public ReadyButtonPacket(bool readyButtonEnabled)
    {
        this.readyButtonEnabled = readyButtonEnabled;
    }
}
