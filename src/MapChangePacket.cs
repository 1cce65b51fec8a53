/// <summary>
/// Carries map data as a single string; its format is not checked here.
/// </summary>
public class MapChangePacket : SerializablePacket
{
    public string mapData;

    public MapChangePacket(string mapData)
    {
        this.mapData = mapData;
    }
}
