/// <summary>
/// Carries a chat message text together with its sender's name as two strings.
/// </summary>
public class ChatMessagePacket : SerializablePacket
{
    public string sender;
    public string message;
    public ChatMessagePacket(string sender, string message)
    {
        this.sender = sender;
        this.message = message;
    }
}
