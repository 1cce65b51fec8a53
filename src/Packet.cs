/*
 * Wraps one SerializablePacket and turns it into wire text: the runtime type name, a newline, then
 * the packet's JSON, which PacketParser splits apart again.
 */
using UnityEngine;
using System;

[Serializable]
public class Packet
{
    private SerializablePacket packet;

    public Packet() { }

    public Packet(SerializablePacket packet)
    {
        this.packet = packet;
    }

    public SerializablePacket getPacket()
    {
        return packet;
    }

    /// <summary>
    /// A packet must be set, because GetType is called on it; the packet classes sit in no
    /// namespace, so the type name is the bare class name that PacketParser's cases expect.
    /// </summary>
    public override string ToString()
    {
        return packet.GetType() + "\n" + JsonUtility.ToJson(packet);
    }
}
