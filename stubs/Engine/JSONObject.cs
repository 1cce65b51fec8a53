// Stand-in for the JSONObject plug-in: a JSON tree read and written through Newtonsoft.Json's reader and writer.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Newtonsoft.Json;

public class JSONObject
{
    public enum Type { NULL, STRING, NUMBER, OBJECT, ARRAY, BOOL }

    public Type type = Type.NULL;
    public List<JSONObject> list = new List<JSONObject>();
    // Keys of an OBJECT, in order, one per entry of list (duplicates kept).
    public List<string> keys = new List<string>();
    public string str;
    double n;
    bool b;

    public JSONObject(Type t)
    {
        type = t;
    }

    // Text that is not one complete JSON value leaves the object NULL.
    public JSONObject(string json)
    {
        try
        {
            using (JsonTextReader reader = new JsonTextReader(new StringReader(json ?? "")))
            {
                reader.DateParseHandling = DateParseHandling.None;
                if (reader.Read())
                {
                    Read(reader);
                    if (reader.Read())
                        Clear();
                }
            }
        }
        catch (JsonException)
        {
            Clear();
        }
    }

    public int Count { get { return list.Count; } }

    void Clear()
    {
        type = Type.NULL;
        list.Clear();
        keys.Clear();
        str = null;
    }

    void Read(JsonReader reader)
    {
        switch (reader.TokenType)
        {
            case JsonToken.StartObject:
                type = Type.OBJECT;
                while (Next(reader) == JsonToken.PropertyName)
                {
                    keys.Add((string)reader.Value);
                    Next(reader);
                    JSONObject child = new JSONObject(Type.NULL);
                    child.Read(reader);
                    list.Add(child);
                }
                if (reader.TokenType != JsonToken.EndObject)
                    throw new JsonReaderException("Unexpected token " + reader.TokenType);
                break;
            case JsonToken.StartArray:
                type = Type.ARRAY;
                while (Next(reader) != JsonToken.EndArray)
                {
                    JSONObject child = new JSONObject(Type.NULL);
                    child.Read(reader);
                    list.Add(child);
                }
                break;
            case JsonToken.String:
                type = Type.STRING;
                str = (string)reader.Value;
                break;
            case JsonToken.Integer:
            case JsonToken.Float:
                type = Type.NUMBER;
                n = Convert.ToDouble(reader.Value, CultureInfo.InvariantCulture);
                break;
            case JsonToken.Boolean:
                type = Type.BOOL;
                b = (bool)reader.Value;
                break;
            case JsonToken.Null:
                type = Type.NULL;
                break;
            default:
                throw new JsonReaderException("Unexpected token " + reader.TokenType);
        }
    }

    static JsonToken Next(JsonReader reader)
    {
        if (!reader.Read())
            throw new JsonReaderException("Unexpected end of JSON");
        return reader.TokenType;
    }

    public void AddField(string name, string value)
    {
        AddField(name, new JSONObject(Type.STRING) { str = value });
    }

    public void AddField(string name, int value)
    {
        AddField(name, new JSONObject(Type.NUMBER) { n = value });
    }

    public void AddField(string name, float value)
    {
        AddField(name, new JSONObject(Type.NUMBER) { n = value });
    }

    // Also used on an ARRAY: the key is kept, and Print then writes it as an object.
    public void AddField(string name, JSONObject value)
    {
        // The type is left as it was, so fields added to an object made as NULL still print as
        // null; the plug-in's AddField turns a non-OBJECT into an OBJECT first.
        keys.Add(name);
        list.Add(value);
    }

    public JSONObject GetField(string name)
    {
        int index = keys.IndexOf(name);
        return index < 0 ? null : list[index];
    }

    public void GetField(out string field, string name, string fallback)
    {
        JSONObject child = GetField(name);
        if (child != null && child.type == Type.STRING)
            field = child.str;
        else if (child != null && (child.type == Type.NUMBER || child.type == Type.BOOL))
            field = child.Print();
        else
            field = fallback;
    }

    public void GetField(out int field, string name, int fallback)
    {
        JSONObject child = GetField(name);
        field = fallback;
        if (child != null && child.type == Type.NUMBER)
            field = (int)child.n;
        else if (child != null && child.type == Type.STRING && int.TryParse(child.str, NumberStyles.Integer, CultureInfo.InvariantCulture, out int parsed))
            field = parsed;
    }

    public string Print(bool pretty = false)
    {
        StringWriter text = new StringWriter(CultureInfo.InvariantCulture);
        using (JsonTextWriter writer = new JsonTextWriter(text))
        {
            writer.Formatting = pretty ? Formatting.Indented : Formatting.None;
            Write(writer);
        }
        return text.ToString();
    }

    void Write(JsonWriter writer)
    {
        switch (type)
        {
            case Type.OBJECT:
            case Type.ARRAY when keys.Count > 0:
                writer.WriteStartObject();
                for (int i = 0; i < list.Count; i++)
                {
                    writer.WritePropertyName(keys[i]);
                    list[i].Write(writer);
                }
                writer.WriteEndObject();
                break;
            case Type.ARRAY:
                writer.WriteStartArray();
                foreach (JSONObject child in list)
                    child.Write(writer);
                writer.WriteEndArray();
                break;
            case Type.STRING:
                writer.WriteValue(str);
                break;
            case Type.NUMBER:
                // Whole numbers are written without a fraction, so ints read back as written.
                if (n == Math.Floor(n) && Math.Abs(n) < 1e15)
                    writer.WriteValue((long)n);
                else
                    writer.WriteValue(n);
                break;
            case Type.BOOL:
                writer.WriteValue(b);
                break;
            default:
                writer.WriteNull();
                break;
        }
    }

    public override string ToString()
    {
        return Print();
    }
}
