/// <summary>
/// Base of every message sent over the game socket; Packet and PacketParser go by the runtime type
/// name.
/// </summary>
public class SerializablePacket
{
}
