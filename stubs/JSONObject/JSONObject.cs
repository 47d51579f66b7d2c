// Stand-in for the JSONObject plug-in (global namespace class JSONObject): a JSON tree that the
// game builds, reads and writes. Parsing is handed to System.Text.Json (JsonDocument) and the tree
// is built from its elements; ToString writes compact JSON.
//
// Text of values, chosen from how src/ reads them:
// - Numbers keep their JSON text. The tables read every column twice, typed and with
//   GetField(ref string) into Entry.strCol, whose comments say it keeps "the raw text of each
//   column" (ZTableGameConfig, ZTableIapStore...), and ZLocalizationManager compares strCol
//   against "0". So `str` and GetField(ref string) give a number's text ("4.99", "0"), not null.
//   Numeric columns written as strings ("12") are read by GetField(ref int|float) too.
// - Strings keep their text as written between the quotes, escapes included: the game unescapes
//   for itself (ZPurchaseLogic and ZIAPVerifier run Regex.Unescape on a receipt's Payload before
//   parsing it; ZLocalizationManager and ZABTestManager turn \\n and \" in string-table text into
//   a line break and a quote; ZAdConfigManager turns \n and \t in the "ads" text). So a table
//   line break is written \\n in the JSON file. A string put in with SetField/AddField is written
//   back as it is, with only what could not stand in a JSON string escaped (quotes, control
//   characters, backslashes that start no escape), so ToString always gives valid JSON.
// - true/false give "true"/"false"; an object or array gives its JSON text; null gives no text.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Text.Json;

public class JSONObject
{
    public enum Type
    {
        NULL,
        STRING,
        NUMBER,
        OBJECT,
        ARRAY,
        BOOL,
    }

    /// <summary>
    /// Called by the GetField(ref ...) forms with the name of a field that is absent.
    /// </summary>
    public delegate void FieldNotFound(string name);

    // The deepest nesting the parser accepts; maxDepth (below) limits what is built.
    private const int UnlimitedDepth = 1000;

    private Type _type;
    // STRING: the text between the quotes, escapes as written; NUMBER: the number's JSON text.
    private string _text;
    private bool _bool;
    // Children of an OBJECT or ARRAY; for an OBJECT, _keys holds the name of each child.
    private List<JSONObject> _list;
    private List<string> _keys;

    /// <summary>
    /// An empty object, written "{}".
    /// </summary>
    public JSONObject() : this(Type.OBJECT)
    {
    }

    public JSONObject(Type t)
    {
        SetType(t);
    }

    /// <summary>
    /// Parses JSON text (see Create); empty text gives a null value.
    /// </summary>
    public JSONObject(string str)
    {
        JSONObject parsed = Create(str);
        _type = parsed._type;
        _text = parsed._text;
        _bool = parsed._bool;
        _list = parsed._list;
        _keys = parsed._keys;
    }

    private JSONObject(Type t, string text)
    {
        _type = t;
        _text = text;
    }

    private static JSONObject Null()
    {
        return new JSONObject(Type.NULL, null);
    }

    public static JSONObject obj
    {
        get { return new JSONObject(Type.OBJECT); }
    }

    public static JSONObject arr
    {
        get { return new JSONObject(Type.ARRAY); }
    }

    public static JSONObject Create(string val)
    {
        return Create(val, -2, false, false);
    }

    /// <summary>
    /// Parses JSON text. Empty or blank text gives a null value; text that is not JSON throws
    /// (System.Text.Json's JsonException). Unless strict, trailing commas and comments are
    /// allowed. With maxDepth 0 or more, objects and arrays nested deeper than maxDepth levels
    /// below the root are not built: they become null, or with storeExcessLevels a string
    /// holding their JSON text. A negative maxDepth sets no limit.
    /// </summary>
    public static JSONObject Create(string val, int maxDepth, bool storeExcessLevels, bool strict)
    {
        // A byte-order mark left at the start of a file's text is not part of the JSON.
        val = val == null ? null : val.TrimStart('\uFEFF');
        if (string.IsNullOrWhiteSpace(val))
        {
            return Null();
        }

        JsonDocumentOptions options = new JsonDocumentOptions();
        options.MaxDepth = UnlimitedDepth;
        if (!strict)
        {
            options.AllowTrailingCommas = true;
            options.CommentHandling = JsonCommentHandling.Skip;
        }

        using (JsonDocument doc = JsonDocument.Parse(val, options))
        {
            return FromElement(doc.RootElement, 0, maxDepth < 0 ? int.MaxValue : maxDepth, storeExcessLevels);
        }
    }

    private static JSONObject FromElement(JsonElement element, int depth, int maxDepth, bool storeExcessLevels)
    {
        switch (element.ValueKind)
        {
            case JsonValueKind.Object:
            case JsonValueKind.Array:
                if (depth > maxDepth)
                {
                    return storeExcessLevels ? new JSONObject(Type.STRING, element.GetRawText()) : Null();
                }
                if (element.ValueKind == JsonValueKind.Array)
                {
                    JSONObject array = new JSONObject(Type.ARRAY);
                    foreach (JsonElement item in element.EnumerateArray())
                    {
                        array._list.Add(FromElement(item, depth + 1, maxDepth, storeExcessLevels));
                    }
                    return array;
                }
                JSONObject obj = new JSONObject(Type.OBJECT);
                foreach (JsonProperty property in element.EnumerateObject())
                {
                    obj._keys.Add(property.Name);
                    obj._list.Add(FromElement(property.Value, depth + 1, maxDepth, storeExcessLevels));
                }
                return obj;
            case JsonValueKind.String:
                string raw = element.GetRawText();
                return new JSONObject(Type.STRING, raw.Substring(1, raw.Length - 2));
            case JsonValueKind.Number:
                return new JSONObject(Type.NUMBER, element.GetRawText());
            case JsonValueKind.True:
                return FromBool(true);
            case JsonValueKind.False:
                return FromBool(false);
            default:
                return Null();
        }
    }

    private static JSONObject FromString(string val)
    {
        return val == null ? Null() : new JSONObject(Type.STRING, val);
    }

    private static JSONObject FromInt(int val)
    {
        return new JSONObject(Type.NUMBER, val.ToString(CultureInfo.InvariantCulture));
    }

    private static JSONObject FromFloat(float val)
    {
        if (float.IsNaN(val) || float.IsInfinity(val))
        {
            // JSON has no text for these.
            return Null();
        }
        return new JSONObject(Type.NUMBER, val.ToString("R", CultureInfo.InvariantCulture));
    }

    private static JSONObject FromBool(bool val)
    {
        JSONObject node = new JSONObject(Type.BOOL, null);
        node._bool = val;
        return node;
    }

    private void SetType(Type t)
    {
        _type = t;
        _text = t == Type.STRING ? string.Empty : t == Type.NUMBER ? "0" : null;
        _bool = false;
        _list = t == Type.OBJECT || t == Type.ARRAY ? new List<JSONObject>() : null;
        _keys = t == Type.OBJECT ? new List<string>() : null;
    }

    // ------------------------------------------------------------------
    // Reading
    // ------------------------------------------------------------------

    public Type type
    {
        get { return _type; }
    }

    public bool IsArray
    {
        get { return _type == Type.ARRAY; }
    }

    public bool IsObject
    {
        get { return _type == Type.OBJECT; }
    }

    /// <summary>
    /// The number of items of an array or fields of an object; 0 for any other value.
    /// </summary>
    public int Count
    {
        get { return _list == null ? 0 : _list.Count; }
    }

    /// <summary>
    /// The field names of an object, in order; empty for any other value.
    /// </summary>
    public List<string> keys
    {
        get { return _keys ?? new List<string>(); }
    }

    /// <summary>
    /// The value's text (see the top of this file); null for a null value.
    /// </summary>
    public string str
    {
        get { return Text(); }
    }

    /// <summary>
    /// The value as a boolean: true/false, a string "true"/"false", or a number other than 0.
    /// </summary>
    public bool b
    {
        get
        {
            bool val;
            return TryGetBool(out val) && val;
        }
    }

    public JSONObject this[int index]
    {
        get
        {
            if (_list == null)
            {
                throw new InvalidOperationException("A JSON " + _type + " has no items");
            }
            return _list[index];
        }
    }

    public JSONObject this[string index]
    {
        get { return GetField(index); }
    }

    public bool HasField(string name)
    {
        return IndexOfKey(name) >= 0;
    }

    /// <summary>
    /// The first field of that name, or null.
    /// </summary>
    public JSONObject GetField(string name)
    {
        int index = IndexOfKey(name);
        return index < 0 ? null : _list[index];
    }

    /// <summary>
    /// Sets field to the named value's text. Returns false, leaving field as it was, when the
    /// field is absent (fail is then called) or null.
    /// </summary>
    public bool GetField(ref string field, string name, FieldNotFound fail = null)
    {
        JSONObject node = FieldOrFail(name, fail);
        string val = node == null ? null : node.Text();
        if (val == null)
        {
            return false;
        }
        field = val;
        return true;
    }

    /// <summary>
    /// Sets field to the named number (or numeric string), cut to a whole number. Returns false,
    /// leaving field as it was, when the field is absent (fail is then called) or not a number
    /// that fits an int.
    /// </summary>
    public bool GetField(ref int field, string name, FieldNotFound fail = null)
    {
        JSONObject node = FieldOrFail(name, fail);
        int val;
        if (node == null || !node.TryGetInt(out val))
        {
            return false;
        }
        field = val;
        return true;
    }

    /// <summary>
    /// Sets field to the named number (or numeric string). Returns false, leaving field as it
    /// was, when the field is absent (fail is then called) or not a number.
    /// </summary>
    public bool GetField(ref float field, string name, FieldNotFound fail = null)
    {
        JSONObject node = FieldOrFail(name, fail);
        float val;
        if (node == null || !node.TryGetFloat(out val))
        {
            return false;
        }
        field = val;
        return true;
    }

    /// <summary>
    /// Sets field to the named boolean (see b). Returns false, leaving field as it was, when the
    /// field is absent (fail is then called) or has no boolean reading.
    /// </summary>
    public bool GetField(ref bool field, string name, FieldNotFound fail = null)
    {
        JSONObject node = FieldOrFail(name, fail);
        bool val;
        if (node == null || !node.TryGetBool(out val))
        {
            return false;
        }
        field = val;
        return true;
    }

    private JSONObject FieldOrFail(string name, FieldNotFound fail)
    {
        JSONObject node = GetField(name);
        if (node == null && fail != null)
        {
            fail(name);
        }
        return node;
    }

    private int IndexOfKey(string name)
    {
        return _keys == null ? -1 : _keys.IndexOf(name);
    }

    private string Text()
    {
        switch (_type)
        {
            case Type.STRING:
            case Type.NUMBER:
                return _text;
            case Type.BOOL:
                return _bool ? "true" : "false";
            case Type.OBJECT:
            case Type.ARRAY:
                return ToString();
            default:
                return null;
        }
    }

    private bool TryGetInt(out int val)
    {
        val = 0;
        if (_type != Type.NUMBER && _type != Type.STRING)
        {
            return false;
        }
        string text = _text.Trim();
        if (int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out val))
        {
            return true;
        }
        double d;
        if (double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out d)
            && d > int.MinValue - 1.0 && d < int.MaxValue + 1.0)
        {
            val = (int)d;
            return true;
        }
        return false;
    }

    private bool TryGetFloat(out float val)
    {
        val = 0f;
        if (_type != Type.NUMBER && _type != Type.STRING)
        {
            return false;
        }
        return float.TryParse(_text.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out val);
    }

    private bool TryGetBool(out bool val)
    {
        val = false;
        switch (_type)
        {
            case Type.BOOL:
                val = _bool;
                return true;
            case Type.STRING:
                return bool.TryParse(_text.Trim(), out val);
            case Type.NUMBER:
                double d;
                if (double.TryParse(_text, NumberStyles.Float, CultureInfo.InvariantCulture, out d))
                {
                    val = d != 0;
                    return true;
                }
                return false;
            default:
                return false;
        }
    }

    // ------------------------------------------------------------------
    // Building
    // ------------------------------------------------------------------

    /// <summary>
    /// Appends an item to an array. A null value, or an object with no fields yet, becomes an
    /// array first.
    /// </summary>
    public void Add(JSONObject obj)
    {
        if (_type == Type.NULL || (_type == Type.OBJECT && _list.Count == 0))
        {
            SetType(Type.ARRAY);
        }
        if (_type != Type.ARRAY)
        {
            throw new InvalidOperationException("Cannot add an item to a JSON " + _type);
        }
        _list.Add(obj ?? Null());
    }

    public void AddField(string name, string val)
    {
        AddField(name, FromString(val));
    }

    public void AddField(string name, int val)
    {
        AddField(name, FromInt(val));
    }

    /// <summary>
    /// Appends a field to an object, even when one of that name is there already. A null value
    /// becomes an object first.
    /// </summary>
    public void AddField(string name, JSONObject obj)
    {
        if (name == null)
        {
            throw new ArgumentNullException("name");
        }
        if (_type == Type.NULL)
        {
            SetType(Type.OBJECT);
        }
        if (_type != Type.OBJECT)
        {
            throw new InvalidOperationException("Cannot add field '" + name + "' to a JSON " + _type);
        }
        _keys.Add(name);
        _list.Add(obj ?? Null());
    }

    public void SetField(string name, string val)
    {
        SetField(name, FromString(val));
    }

    public void SetField(string name, int val)
    {
        SetField(name, FromInt(val));
    }

    public void SetField(string name, float val)
    {
        SetField(name, FromFloat(val));
    }

    public void SetField(string name, bool val)
    {
        SetField(name, FromBool(val));
    }

    /// <summary>
    /// Replaces the first field of that name, or appends one when there is none.
    /// </summary>
    public void SetField(string name, JSONObject obj)
    {
        int index = IndexOfKey(name);
        if (index < 0)
        {
            AddField(name, obj);
            return;
        }
        _list[index] = obj ?? Null();
    }

    // ------------------------------------------------------------------
    // Writing
    // ------------------------------------------------------------------

    /// <summary>
    /// Compact JSON text.
    /// </summary>
    public override string ToString()
    {
        StringBuilder sb = new StringBuilder();
        Write(sb);
        return sb.ToString();
    }

    private void Write(StringBuilder sb)
    {
        switch (_type)
        {
            case Type.STRING:
                sb.Append('"');
                AppendRawString(sb, _text);
                sb.Append('"');
                break;
            case Type.NUMBER:
                sb.Append(_text);
                break;
            case Type.BOOL:
                sb.Append(_bool ? "true" : "false");
                break;
            case Type.ARRAY:
                sb.Append('[');
                for (int i = 0; i < _list.Count; i++)
                {
                    if (i > 0)
                    {
                        sb.Append(',');
                    }
                    _list[i].Write(sb);
                }
                sb.Append(']');
                break;
            case Type.OBJECT:
                sb.Append('{');
                for (int i = 0; i < _list.Count; i++)
                {
                    if (i > 0)
                    {
                        sb.Append(',');
                    }
                    sb.Append('"');
                    AppendEscaped(sb, _keys[i]);
                    sb.Append("\":");
                    _list[i].Write(sb);
                }
                sb.Append('}');
                break;
            default:
                sb.Append("null");
                break;
        }
    }

    /// <summary>
    /// Writes string text held as written in JSON: escapes already there are kept; quotes,
    /// control characters and backslashes that start no escape are escaped.
    /// </summary>
    private static void AppendRawString(StringBuilder sb, string text)
    {
        for (int i = 0; i < text.Length; i++)
        {
            char c = text[i];
            if (c == '\\')
            {
                int escapeLength = EscapeLength(text, i);
                if (escapeLength > 0)
                {
                    sb.Append(text, i, escapeLength);
                    i += escapeLength - 1;
                }
                else
                {
                    sb.Append("\\\\");
                }
            }
            else
            {
                AppendChar(sb, c);
            }
        }
    }

    // Length of the JSON escape starting at text[i] (a backslash), or 0 if none starts there.
    private static int EscapeLength(string text, int i)
    {
        if (i + 1 >= text.Length)
        {
            return 0;
        }
        switch (text[i + 1])
        {
            case '"':
            case '\\':
            case '/':
            case 'b':
            case 'f':
            case 'n':
            case 'r':
            case 't':
                return 2;
            case 'u':
                if (i + 6 > text.Length)
                {
                    return 0;
                }
                for (int k = i + 2; k < i + 6; k++)
                {
                    if (!Uri.IsHexDigit(text[k]))
                    {
                        return 0;
                    }
                }
                return 6;
            default:
                return 0;
        }
    }

    /// <summary>
    /// Writes plain text (a field name) as a JSON string body.
    /// </summary>
    private static void AppendEscaped(StringBuilder sb, string text)
    {
        foreach (char c in text)
        {
            if (c == '\\')
            {
                sb.Append("\\\\");
            }
            else
            {
                AppendChar(sb, c);
            }
        }
    }

    private static void AppendChar(StringBuilder sb, char c)
    {
        switch (c)
        {
            case '"':
                sb.Append("\\\"");
                break;
            case '\n':
                sb.Append("\\n");
                break;
            case '\r':
                sb.Append("\\r");
                break;
            case '\t':
                sb.Append("\\t");
                break;
            case '\b':
                sb.Append("\\b");
                break;
            case '\f':
                sb.Append("\\f");
                break;
            default:
                if (c < ' ')
                {
                    sb.Append("\\u").Append(((int)c).ToString("x4", CultureInfo.InvariantCulture));
                }
                else
                {
                    sb.Append(c);
                }
                break;
        }
    }
}
