/*
 * Points at the unit at a Vector2 position, names one of its values by a string, and gives the new
 * int for it.
 */
using UnityEngine;
using System;

public class OverrideUnitValuePacket : SerializablePacket
{
    public Vector2 position;
    public String value_name;
    public int value;

    public OverrideUnitValuePacket(Vector2 position, String value_name, int value)
    {
        this.position = position;
        this.value_name = value_name;  
        this.value = value;
    }
}
