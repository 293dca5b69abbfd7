/*
 * Holds a single text value, which is serialized through format_s with escaping for values and
 * converts implicitly to string.
 */
using System;

public class QK_JsonValue_Str : QK_JsonValue
{
    protected string m_str;
    public QK_JsonValue_Str(string str) { m_str = str; }

    

    internal override string _toString(bool readability, int slayer) { return QK_JsonParser.format_s(m_str,true); }
    public override VTYPE GetValueType() { return VTYPE.VT_STR; }
    public override QK_JsonValue Clone()
    {
        return new QK_JsonValue_Str(m_str);
    }

    /// <summary>
    /// A null reference converts to a null string.
    /// </summary>
    public static implicit operator String(QK_JsonValue_Str jsonStrV) {
        if (jsonStrV != null)
            return jsonStrV.m_str;
        else return null;
    }
}
