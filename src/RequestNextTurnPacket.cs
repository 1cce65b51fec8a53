/*
 * Has no fields, so the JSON body is empty and the type name is the whole request.
 */
using UnityEngine;

public class RequestNextTurnPacket : SerializablePacket
{

}
