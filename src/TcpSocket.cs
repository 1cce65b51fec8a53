using System;
using System.Net.Sockets;
using System.IO;
using System.Text;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

/// <summary>
/// Frames each message by appending character 4 after its text. Writes are UTF-8 encoded, and reads
/// fill at most 1024 bytes per call. An unfinished trailing fragment is kept in read_buffer until
/// the next read.
/// </summary>
public class TcpSocket
{
    //maximal länge einer txp-nachricht
    public static int transmission_bits = 1024;
    /// <summary>
    /// Character 4 is used as the marker, so no message text may contain it.
    /// </summary>
    public static char packet_end_indicator = (char)4; //end of transmission symbol


    private TcpClient _client;
    private NetworkStream _stream;


    public TcpClient client { get { return _client; } }
    public NetworkStream stream { get { return _stream; } }


    /// <summary>
    /// On a connected socket with nothing waiting, Poll returns false, meaning the link is alive.
    /// If Poll reports readable but a peek returns 0 bytes, the peer has closed. Peek leaves the
    /// data in place so later reads still get it. Any exception counts as disconnected.
    /// </summary>
    public bool IsConnected
    {
        get
        {
            try
            {
                if (client != null && client.Client != null && client.Client.Connected && stream.CanRead)
                {
                    if (client.Client.Poll(0, SelectMode.SelectRead))
                    {
                        byte[] buff = new byte[1];
                        if (client.Client.Receive(buff, SocketFlags.Peek) == 0)
                        {
                            return false;
                        }
                        return true;
                    }
                    return true;
                }
                return false;
            }
            catch
            {
                return false;
            }
        }
    }

    private String buffer = "";
    private String read_buffer = "";
    // Keeps the bytes of a character cut at the end of one read for the next.
    private Decoder decoder = Encoding.UTF8.GetDecoder();

    public TcpSocket(TcpClient client)
    {
        this._client = client;
        // NoDelay sends small messages at once instead of letting Nagle's algorithm wait to
        // combine them.
        client.Client.SetSocketOption(SocketOptionLevel.Tcp, SocketOptionName.NoDelay, true);
        this._stream = client.GetStream();
    }

    public TcpSocket(String ip, int port) : this(new TcpClient(ip, port)) { }


    /// <summary>
    /// Sends any text queued by write, then the new text, then the marker, all in one write. The
    /// queue is cleared before the write, so a failed write loses that queued text.
    /// </summary>
    public void writeLine(String str)
    {
        String send = buffer + str + packet_end_indicator;
        buffer = "";
        Byte[] data = Encoding.UTF8.GetBytes(send);
        stream.Write(data, 0, data.Length);
        stream.Flush();
    }

    public void write(String str)
    {
        buffer += str;
    }

    public String readLine()
    {
        Byte[] data = new Byte[TcpSocket.transmission_bits];
        Int32 bytes;

        try
        {
            // A read of 0 bytes means the peer closed; it yields an empty string here, not null.
            bytes = stream.Read(data, 0, data.Length);
        }catch(IOException e)
        {
            return null;
        }

        // A multibyte UTF-8 character cut at the 1024-byte boundary is completed by the next read.
        char[] chars = new char[decoder.GetCharCount(data, 0, bytes)];
        String responseData = new String(chars, 0, decoder.GetChars(data, 0, bytes, chars, 0));

        responseData = read_buffer + responseData;
        // Null characters are removed from the whole text, including any inside message content.
        responseData = responseData.Replace("\0", "");

        // Only one trailing marker is removed, so any earlier markers stay in the text for Receive
        // to split on.
        if (responseData.EndsWith(packet_end_indicator + ""))
        {
            //remove pack_end_indicator
            responseData = responseData.Substring(0, responseData.Length - 1);
            read_buffer = "";
            return responseData;
        }
        else
        {
            String[] packets = responseData.Split(packet_end_indicator);
            if (packets.Length == 0)
                return null;
            // alle packet außer das letzte sind volständig
            String packageString = "";
            // Joins every part except the last, putting the markers back so Receive can split them
            // again.
            for (int i = 0; i < packets.Length - 1; i++)
            {
                packageString += (i > 0 ? packet_end_indicator + "" : "") + (packets[i]);
            }
            // The last part is either empty or an unfinished message, kept for the next call.
            read_buffer = packets[packets.Length - 1];
        return packageString;
        }

    }

    public void Send(SerializablePacket spacket)
    {
        Send(new Packet(spacket));
    }

    /// <summary>
    /// Only socket or IO errors cause a reconnect and one more try. Other exceptions are swallowed
    /// and the message is lost. An error on the second try is not caught here.
    /// </summary>
    public void Send(Packet packet)
    {
        try
        {
            writeLine(packet.ToString());
        }
        catch(Exception e)
        {
            if(e is SocketException || e is IOException)
            {
                bool isGameSocket = this == NetworkController.current.gamesocket;
                NetworkController.current.ReconnectWithSessionKey();
                // The game socket's resend goes through the connection ReconnectWithSessionKey made.
                (isGameSocket ? NetworkController.current.gamesocket : this).writeLine(packet.ToString());
            }
        }
    }

    /// <summary>
    /// Returns null only when the read failed. It can return an empty array if no message was
    /// complete, and entries can be null when parsePacket rejects a message.
    /// </summary>
    public SerializablePacket[] Receive()
    {
        String packetstring = readLine();
        if (packetstring == null)
            return null;
        String[] packets = packetstring.Split(packet_end_indicator);
        List<SerializablePacket> packlist = new List<SerializablePacket>();
        foreach (var packet in packets)
        {
            // Empty parts come from markers next to each other or at the ends, and are skipped.
            if(packet.Length != 0) //group server sends in one message several packages
                packlist.Add(PacketParser.parsePacket(packet));
        }
        return packlist.ToArray();
    }


    public void close()
    {
        // The disconnect message is sent before the stream closes, because afterwards it could not
        // be written. If this send fails, it may start a reconnect first; the stream and client are
        // closed even when it throws.
        try
        {
            Send(new DisconnectPacket());
        }
        finally
        {
            stream.Close();
            stream.Dispose();
            client.Close();
        }
    }
}
