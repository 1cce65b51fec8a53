/*
 * Has no fields, so it serializes to an empty JSON object and is told apart only by its type name.
 */
using UnityEngine;

public class DropCardPacket : SerializablePacket
{

}
