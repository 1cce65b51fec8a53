/// <summary>
/// Carries a title string and a subtitle string sent together.
/// </summary>
public class SetTitlePacket : SerializablePacket
{
    public string title;
    public string subtitle;
    public SetTitlePacket(string title, string subtitle)
    {
        this.title = title;
        this.subtitle = subtitle;
    }

}
