/// <summary>
/// Carries an identifier string and a level string; both default to empty, but the only constructor
/// sets them.
/// </summary>
public class CreateSingleplayerServerPacket : SerializablePacket
{
    public string identifier = "";
    public string level = "";


    public CreateSingleplayerServerPacket(string identifier, string level)
    {
        this.identifier = identifier;
        this.level = level;
    }
}
