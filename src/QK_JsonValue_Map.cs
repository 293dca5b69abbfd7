/*
 * Keeps a container's items in a Dictionary keyed by name, so adding an existing name replaces its
 * value, and a parsed map keeps the last of any repeated names. Lookups through the indexer,
 * StrValue and ByteArrayValue return null or false for a missing name instead of throwing.
 * Serialization passes index 0 to makeItem and follows the dictionary's enumeration order.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;

public class QK_JsonValue_Map : QK_JsonMultipleValue, IEnumerable
{
    protected Dictionary<string, QK_JsonValue> m_array = new Dictionary<string, QK_JsonValue>();

    internal override string _toString(bool readability, int slayer)
    {
        StringBuilder sb = new StringBuilder();
        int i = 0;
        int co = m_array.Count;

        foreach (var ii in m_array)
        {
            if (i != 0) { 
                sb.Append(",");
                if (readability) sb.Append("\r\n");
            }

            // With index 0, only the item count decides whether an empty string is written as a
            // bare name.
            sb.Append(QK_JsonParser.makeItem(ii.Key,ii.Value,readability,slayer,0, co));
            i++;
        }

        return sb.ToString();
    }
    public KeyValuePair<string, QK_JsonValue>[] DebugView
    {
        get
        {
            KeyValuePair<string, QK_JsonValue>[] array = new KeyValuePair<string, QK_JsonValue>[this.m_array.Count];
            int num = 0;
            foreach (KeyValuePair<string, QK_JsonValue> keyValuePair in this.m_array)
            {
                array[num++] = keyValuePair;
            }

            return array;
        }
    }

    public override IEnumerator GetEnumerator() { return m_array.GetEnumerator(); }
    public override VTYPE GetValueType() { return VTYPE.VT_MAP; }
    /// <summary>
    /// Returns null for a missing name instead of throwing.
    /// </summary>
    public QK_JsonValue this[string key] {
        get {
            if (!m_array.ContainsKey(key))
                return null;

            return m_array[key];
        }
    }
    public override void addValue(string key, QK_JsonValue v) { 
        if(m_array.ContainsKey(key))
            m_array[key] = v;
        else
            m_array.Add(key, v); 
    }
    public override void addStrValue(string key, string v) { addValue(key, new QK_JsonValue_Str(v)); }
    /// <summary>
    /// Removing a missing name does nothing.
    /// </summary>
    public void removeValue(string key)
    {
        if (!m_array.ContainsKey(key))
            return;

        m_array.Remove(key);
    }

    public string StrValue(string key)
    {
        // Returns null both for a missing name and for a container value, since the as-cast yields
        // null and the implicit conversion turns null into null.
        QK_JsonValue_Str pv = this[key] as QK_JsonValue_Str;

        return pv;
    }

    /// <summary>
    /// Decodes a hex string two characters per byte, for example "0aff" gives {0x0A, 0xFF}. It
    /// returns false only when the key has no string value. A last unpaired character is ignored,
    /// and bad hex digits make Convert throw.
    /// </summary>
    public bool ByteArrayValue(string name, out byte[] out_value)
    {
        string strvalue = StrValue(name);
        out_value = null;
        if (strvalue == null) return false;

        int nStrLen = strvalue.Length;
        int nBufLen = nStrLen / 2;
        out_value = new byte[nBufLen];

        char[] hex = new char[2];

        int k = 0;
        for (int i = 0; i + 1 < nStrLen;)
        {
            hex[0] = strvalue[i++];
            hex[1] = strvalue[i++];

            string t = new string(hex);
            int v = Convert.ToInt32(t, 16);

            out_value[k++] = (byte)v;
        }
        return true;
    }

    public override void Clear() { m_array.Clear(); }
    public override int Count { get { return m_array.Count; } }

    /// <summary>
    /// This is a deep copy: each value is cloned, so changing the copy leaves the original
    /// unchanged.
    /// </summary>
    public override QK_JsonValue Clone()
    {
        var v = new QK_JsonValue_Map();
        foreach(var ii in m_array)
        {
            v.addValue(ii.Key, ii.Value.Clone());
        }

        return v;
    }
}
