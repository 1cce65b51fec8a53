/*
 * Describes one pack with its id, name and image string as three fields.
 */
using UnityEngine;

public class GivePackPacket : SerializablePacket
{
    public int pack_id;
    public string pack_name;
    public string pack_image;

    public GivePackPacket(int pack_id, string pack_name, string pack_image)
    {
        this.pack_id = pack_id;
        this.pack_name = pack_name;
        this.pack_image = pack_image;
    }
}
