/// <summary>
/// Carries one flag for whether the lobby settings are available.
/// </summary>
public class SetLobbySettingsAvailablePacket : SerializablePacket
{
    public bool settingsAvailable;

    public SetLobbySettingsAvailablePacket(bool settingsAvailable)
    {
        this.settingsAvailable = settingsAvailable;
    }
}
