// Stand-in for the asset store's JSONObject class: a JSON tree parsed with System.Text.Json.
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;

public class JSONObject
{
    public enum Type { NULL, STRING, NUMBER, OBJECT, ARRAY, BOOL }

    public Type type = Type.NULL;
    public List<string> keys = new List<string>();
    public List<JSONObject> list = new List<JSONObject>();
    public string str;
    public float n;
    public long i;
    public bool b;

    private bool isInteger;

    public JSONObject(string json)
    {
        if (string.IsNullOrEmpty(json))
            return;
        try
        {
            using (JsonDocument doc = JsonDocument.Parse(json))
            {
                Read(doc.RootElement);
            }
        }
        catch (JsonException)
        {
        }
    }

    private JSONObject(JsonElement element)
    {
        Read(element);
    }

    private void Read(JsonElement element)
    {
        switch (element.ValueKind)
        {
            case JsonValueKind.Object:
                type = Type.OBJECT;
                foreach (JsonProperty property in element.EnumerateObject())
                {
                    keys.Add(property.Name);
                    list.Add(new JSONObject(property.Value));
                }
                break;
            case JsonValueKind.Array:
                type = Type.ARRAY;
                foreach (JsonElement item in element.EnumerateArray())
                    list.Add(new JSONObject(item));
                break;
            case JsonValueKind.String:
                type = Type.STRING;
                str = element.GetString();
                break;
            case JsonValueKind.Number:
                type = Type.NUMBER;
                isInteger = element.TryGetInt64(out i);
                if (isInteger)
                {
                    n = i;
                }
                else
                {
                    double d = element.GetDouble();
                    n = (float)d;
                    i = (long)d;
                }
                break;
            case JsonValueKind.True:
            case JsonValueKind.False:
                type = Type.BOOL;
                b = element.GetBoolean();
                break;
        }
    }

    public bool IsNull
    {
        get { return type == Type.NULL; }
    }

    public int Count
    {
        get { return list.Count; }
    }

    public JSONObject this[string key]
    {
        get
        {
            int index = keys.IndexOf(key);
            return index < 0 ? null : list[index];
        }
    }

    public JSONObject this[int index]
    {
        get { return list[index]; }
    }

    public bool HasField(string key)
    {
        return keys.Contains(key);
    }

    public override string ToString()
    {
        using (MemoryStream stream = new MemoryStream())
        {
            using (Utf8JsonWriter writer = new Utf8JsonWriter(stream, new JsonWriterOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping }))
            {
                Write(writer);
            }
            return Encoding.UTF8.GetString(stream.ToArray());
        }
    }

    private void Write(Utf8JsonWriter writer)
    {
        switch (type)
        {
            case Type.OBJECT:
                writer.WriteStartObject();
                for (int k = 0; k < keys.Count; k++)
                {
                    writer.WritePropertyName(keys[k]);
                    list[k].Write(writer);
                }
                writer.WriteEndObject();
                break;
            case Type.ARRAY:
                writer.WriteStartArray();
                foreach (JSONObject item in list)
                    item.Write(writer);
                writer.WriteEndArray();
                break;
            case Type.STRING:
                writer.WriteStringValue(str);
                break;
            case Type.NUMBER:
                if (isInteger)
                    writer.WriteNumberValue(i);
                else
                    writer.WriteNumberValue(n);
                break;
            case Type.BOOL:
                writer.WriteBooleanValue(b);
                break;
            default:
                writer.WriteNullValue();
                break;
        }
    }
}
