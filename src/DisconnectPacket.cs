/// <summary>
/// Has no fields, so its JSON body is empty and only its type name is sent; TcpSocket.close sends
/// it before closing the stream.
/// </summary>
public class DisconnectPacket : SerializablePacket
{

}
