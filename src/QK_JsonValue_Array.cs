/*
 * Keeps a container's items as an ordered list of name/value pairs, so duplicate and empty names
 * are kept in insertion order. Serializing, cloning and enumeration all walk the list from front
 * to back.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;

public class QK_JsonValue_Array : QK_JsonMultipleValue
{
    protected List<KeyValuePair<string, QK_JsonValue>> m_list = new List<KeyValuePair<string, QK_JsonValue>>();

    internal override string _toString(bool readability, int slayer)
    {
        // Positions passed to makeItem start at 1; together with the count they decide how an
        // empty string item is written.
        int i = 1;
        int co = Count;
        StringBuilder sb = new StringBuilder();

        foreach (KeyValuePair<string, QK_JsonValue> ii in m_list)
        {
            if (i != 1)
            {
                sb.Append(",");
                if (readability) sb.Append("\r\n");
            }
            sb.Append(QK_JsonParser.makeItem(ii.Key, ii.Value, readability, slayer, i++, co));
        }

        return sb.ToString();
    }
    /// <summary>
    /// Returns a snapshot copy of the pairs.
    /// </summary>
    public KeyValuePair<string, QK_JsonValue>[] DebugView
    {
        get
        {
            KeyValuePair<string, QK_JsonValue>[] array = new KeyValuePair<string, QK_JsonValue>[this.m_list.Count];
            int num = 0;
            foreach (var ii in m_list) array[num++] = ii;

            return array;
        }
    }
    public override VTYPE GetValueType() { return VTYPE.VT_ARRAY; }

   

    public override void addValue(string key, QK_JsonValue v) { m_list.Add(new KeyValuePair<string, QK_JsonValue>(key, v)); }
    public override void addStrValue(string key, string v) { addValue(key, new QK_JsonValue_Str(v)); }
    /// <summary>
    /// Out-of-range indexes are ignored rather than thrown.
    /// </summary>
    public void RemoveAt(int idx)
    {
        if (idx < 0 || idx >= m_list.Count) return;

        m_list.RemoveAt(idx);
    }

    public override System.Collections.IEnumerator GetEnumerator() { return m_list.GetEnumerator(); }

    public override void Clear() { m_list.Clear(); }
    public override int Count { get { return m_list.Count; } }

    /// <summary>
    /// This is a deep copy: each value is cloned, so changing the copy leaves the original
    /// unchanged.
    /// </summary>
    public override QK_JsonValue Clone() {
        var v = new QK_JsonValue_Array();
        foreach(var ii in m_list)
        {
            v.addValue(ii.Key, ii.Value.Clone());
        }
        return v;
    }
}
