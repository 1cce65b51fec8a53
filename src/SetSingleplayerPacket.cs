/// <summary>
/// Carries one flag for whether the game is single-player.
/// </summary>
public class SetSingleplayerPacket : SerializablePacket
{
    public bool isSingleplayer;

    public SetSingleplayerPacket(bool isSingleplayer)
    {
        this.isSingleplayer = isSingleplayer;
    }
}
