/*
 * Tests send packets between two TcpSocket ends over a loopback connection. The first checks that
 * typed packets round-trip intact. The second writes raw text framed by
 * TcpSocket.packet_end_indicator, where one read holds two whole messages and the start of a
 * third. Pair builds the connected ends.
 */
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Text;
using UnityEngine;
using Xunit;

// The wire protocol all networking rests on: TcpSocket, Packet and PacketParser over a real loopback connection.
public class WireProtocolTests
{
    static (TcpSocket client, TcpSocket server) Pair()
    {
        // Port 0 lets the system pick a free port, which is read back from LocalEndpoint.
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        var client = new TcpSocket("127.0.0.1", ((IPEndPoint)listener.LocalEndpoint).Port);
        var server = new TcpSocket(listener.AcceptTcpClient());
        listener.Stop();
        return (client, server);
    }

    [Fact]
    public void PacketComesOutAsTheSameTypeWithTheSameValues()
    {
        var (client, server) = Pair();
        // The tab and newline in the name check that they survive, since a newline also separates
        // type name from body in the raw format.
        var clients = new List<ClientListPacket.Client> { new ClientListPacket.Client(3, 76561198000000001L, "a\tb\nc", 1, 2, 7, true) };
        client.Send(new ClientListPacket(clients));
        client.Send(new UsedCardPacket(2, 11, new Vector2(3.5f, -2f)));

        // One Receive may return fewer packets than were sent, so reading repeats until both
        // arrive.
        var received = new List<SerializablePacket>();
        while (received.Count < 2) received.AddRange(server.Receive());

        var list = Assert.IsType<ClientListPacket>(received[0]);
        var c = Assert.Single(list.clients);
        Assert.Equal((3, 76561198000000001L, "a\tb\nc", 1, 2, 7, true), (c.id, c.steam_id, c.username, c.team, c.playernum, c.userlevel, c.isReady));
        var used = Assert.IsType<UsedCardPacket>(received[1]);
        Assert.Equal((2, 11, new Vector2(3.5f, -2f)), (used.playerNum, used.cardId, used.position));
    }

    [Fact]
    public void SeveralMessagesInOneReadAndACutMessageAreSplitAndCompleted()
    {
        var (client, server) = Pair();
        string end = TcpSocket.packet_end_indicator.ToString();
        string first = "SetRoundPacket\n{\"round\":3}" + end + "UnknownThingPacket\n{}" + end + "ChatMessagePacket\n{\"sender\":\"x\",";
        client.stream.Write(Encoding.UTF8.GetBytes(first));
        client.stream.Flush();
        // The pause lets all bytes arrive, so one Receive sees them together.
        System.Threading.Thread.Sleep(200);

        var packets = server.Receive();
        Assert.Equal(2, packets.Length);
        Assert.Equal(3, Assert.IsType<SetRoundPacket>(packets[0]).round);
        // An unknown type name gives a null entry, and the cut chat message is held back.
        Assert.Null(packets[1]);

        client.stream.Write(Encoding.UTF8.GetBytes("\"message\":\"hi\"}" + end));
        var rest = server.Receive();
        var chat = Assert.IsType<ChatMessagePacket>(Assert.Single(rest));
        Assert.Equal(("x", "hi"), (chat.sender, chat.message));
    }
}
