/*
 * Turns comma-separated name:value text with nested {...} maps and [...] arrays into a tree rooted
 * at a given container, and writes such trees back. Parse reads one character at a time under a
 * stack of states. Beside it sit a stack of open containers and a stack of names waiting for their
 * values, and the top state decides what each character means. Ordinary characters gather in one
 * buffer until ':' makes them a name, or until ',', a close or the end of input makes them a value
 * via _parse_valueend. makeItem and format_s do the reverse, escaping syntax characters with a
 * backslash.
 */
using System.Collections.Generic;
using System.Text;

public class QK_JsonParser
{
    /// <summary>
    /// A single quote pushes PST_DYH and a double quote pushes PST_SYH. A backslash pushes PST_TRLT
    /// for one character, and the END states follow a nested close until ',' or another close.
    /// </summary>
    private enum PARSEST { PST_NONE,PST_ARRAY,PST_ARRAYEND,PST_MAP,PST_MAPEND,
        PST_ATTVALUE,PST_ATTNAME,PST_DYH,PST_SYH, PST_TRLT };

    private Stack<string> _parse_attname = new Stack<string>();
    /// <summary>
    /// Parse sizes this to the input length. Each input character is stored at most once, so the
    /// cursor cannot pass its end.
    /// </summary>
    private char[] _parse_str = null;
    private int _parse_str_vernier = 0;
    private char[] _parse_code = null;
    private int _parse_code_vernier = 0;
    private int _parse_curline = 0;
    private int _parse_curcolumn = 0;
    /// <summary>
    /// Set when a line feed follows gathered text. Later unquoted characters are dropped until the
    /// next reset, so an unquoted value keeps only its first line.
    /// </summary>
    private bool _parse_strVernierIsMultiLine = false;

    private QK_JsonMultipleValue m_pRootArray;

    private Stack<QK_JsonMultipleValue> _parse_array = new Stack<QK_JsonMultipleValue>();
    private Stack<PARSEST> _parse_st = new Stack<PARSEST>();

    private void _parse_pop_st() {  _parse_st.Pop(); }
    private void _parse_push_st(PARSEST st) { _parse_st.Push(st); }

    private PARSEST _parse_curst()
    {
        if (_parse_st.Count == 0) return PARSEST.PST_NONE;
        return _parse_st.Peek();
    }

    /// <summary>
    /// In a name only leading blanks are skipped, in a value all blanks are kept, and in other
    /// states every blank is skipped. CR is dropped, and LF is not stored but advances the line
    /// count.
    /// </summary>
    private void _parse_addch(char ch)
    {
        PARSEST st = _parse_curst();

        switch (st) {
            case PARSEST.PST_ATTNAME:
                if (_parse_str_vernier == 0 && (ch == ' ' || ch == '\t')) break;
                goto case PARSEST.PST_ATTVALUE;
            default:
                if (ch == ' ' || ch == '\t') break;
                goto case PARSEST.PST_ATTVALUE;
            case PARSEST.PST_ATTVALUE:
                if (ch == '\r' || ch == '\n')
                {
                    if (ch == '\n')
                    {
                        _parse_curline++;
                        _parse_curcolumn = 0;
                        if (_parse_str_vernier != 0)
                            _parse_strVernierIsMultiLine = true;
                    }          
                }
                else if (!_parse_strVernierIsMultiLine)
                    _parse_str[_parse_str_vernier++] = ch;
                break;

        }
    }

    /// <summary>
    /// In either quote state the character is stored literally, and true tells the caller to skip
    /// its syntax meaning.
    /// </summary>
    private bool _parse_YH(char ch)
    {
        PARSEST st = _parse_curst();
        if (st == PARSEST.PST_SYH || st == PARSEST.PST_DYH) {
            _parse_str[_parse_str_vernier++] = ch;
            return true;
        }
        return false;
    }

    private string _parse_reset_str_vernier()
    {
        string tmp = new string(_parse_str, 0, _parse_str_vernier);
        _parse_str_vernier = 0;
        _parse_strVernierIsMultiLine = false;
        return tmp;
    }

    /// <summary>
    /// A bare name with no ':' becomes an item with an empty value, except for an empty name in a
    /// still-empty container when cop is not ','. So "{}" yields an empty map, but a trailing comma
    /// as in "x:1," adds a second item with an empty name and value. Returns false in a quote or
    /// escape state, so an unclosed quote fails at the end of input.
    /// </summary>
    private bool _parse_valueend(char cop)
    {
        switch (_parse_curst()) {
            case PARSEST.PST_ATTVALUE:
                {
                    _parse_pop_st();
                    string v = _parse_reset_str_vernier();
                    QK_JsonValue_Str pjVStr = new QK_JsonValue_Str(v);

                    if (_parse_curst() == PARSEST.PST_ARRAY || _parse_curst() == PARSEST.PST_MAP) {
                        _parse_array.Peek().addValue(_parse_attname.Peek(), pjVStr);
                        _parse_attname.Pop();
                    }
                    else {
                        _parse_attname.Pop();
                        return false;
                    }
                }
                break;
            case PARSEST.PST_ATTNAME:
                {
                    _parse_pop_st();
                    string n = _parse_reset_str_vernier();
                    PARSEST ptmp_st = _parse_curst();

                    if ((ptmp_st != PARSEST.PST_ARRAY && ptmp_st != PARSEST.PST_MAP) ||
                        (cop == ',' || n.Length != 0 || _parse_array.Peek().Count>0))
                    {
                        QK_JsonValue_Str pjVStr = new QK_JsonValue_Str("");
                        _parse_array.Peek().addValue(n, pjVStr);
                    }
                }
                break;
            // Stray characters gathered after a nested close are discarded.
            case PARSEST.PST_ARRAYEND:
            case PARSEST.PST_MAPEND:
                _parse_pop_st();
                _parse_reset_str_vernier();
                break;
            default: return false;
        }

        return true;
    }
    private void _parse_clear()
    {
        _parse_str = null; _parse_str_vernier = 0;
        _parse_st.Clear();
        _parse_attname.Clear(); 
        _parse_array.Clear();
    }

    /// <summary>
    /// index is the 1-based position in an array, or 0 when called from a map; together with
    /// array_size it decides how an empty string is written. The value text is built first, one
    /// indent level deeper.
    /// </summary>
    public static string makeItem(string name, QK_JsonValue in_value,bool readability, int slayer, int index, int array_size)
    {
        StringBuilder sb = new StringBuilder();

        string name_xz = format_s(name,false);
        string value_tmp = in_value._toString(readability,slayer+1);

        QK_JsonValue.VTYPE pvtype = in_value.GetValueType();

        if(readability)
            for (int i = 0; i < slayer; i++)
                sb.Append("\t");

        if (pvtype == QK_JsonValue.VTYPE.VT_STR)
        {
            // An empty string is written as a bare name. A lone item with an empty name, such as
            // the only entry ("","") of an array, is written as ":" instead, because
            // _parse_valueend drops a bare empty name in an empty container.
            if (value_tmp == "" && (name_xz != "" || array_size>1 || index>1))
                sb.Append(name_xz);
            else
            {
                sb.Append(name_xz);
                sb.Append(":");
                sb.Append(value_tmp);
            }
        }
        else
        {
             sb.Append(name_xz);
           
            sb.Append(":");
            sb.Append(pvtype == QK_JsonValue.VTYPE.VT_ARRAY ? "[" : "{");
            if (readability)
                sb.Append("\r\n");
            sb.Append(value_tmp);
            if (readability)
            {
                sb.Append("\r\n");
                for (int i = 0; i < slayer; i++)
                    sb.Append("\t");
            }
            sb.Append(pvtype == QK_JsonValue.VTYPE.VT_ARRAY ? "]" : "}");
        }

        return sb.ToString();
    }

   

    /// <summary>
    /// Returns false at the first error and keeps the line and column for GetErrorInfo. Items
    /// already added to the root stay there.
    /// </summary>
    public bool Parse(QK_JsonMultipleValue proot_array,char[] codeBuf, int startIndex, int bufLen, bool is_addmode)
    {
        m_pRootArray = proot_array;
        // Clearing comes before the range check, so a rejected call still empties the root outside
        // add mode.
        if (!is_addmode) m_pRootArray.Clear();
   
        _parse_curline = 1; _parse_curcolumn = 0;
        _parse_strVernierIsMultiLine = false;

        // Zero length is rejected because the do-while below always reads one character.
        if (bufLen == 0 ||startIndex + bufLen > codeBuf.Length) return false;

        _parse_clear();

        _parse_str = new char[bufLen]; _parse_str_vernier = 0;

        _parse_code_vernier = startIndex;
        
        _parse_code = codeBuf;

        // The root's brackets are implied: parsing starts as if its opening bracket had just been
        // read, and the end of input closes it.
        _parse_push_st(m_pRootArray.GetValueType() == QK_JsonValue.VTYPE.VT_ARRAY ? PARSEST.PST_ARRAY : PARSEST.PST_MAP);
        _parse_push_st(PARSEST.PST_ATTNAME);
        _parse_array.Push(m_pRootArray);

        int num = 0;

        do
        {
            char ch = _parse_code[_parse_code_vernier++];

            _parse_curcolumn++; num++;

            PARSEST st = _parse_curst();

            // The character after a backslash is stored as is, and then the escape ends.
            if (st == PARSEST.PST_TRLT)
            {
                _parse_pop_st();
                _parse_str[_parse_str_vernier++] = ch;
                continue;
            }

            switch (ch)
            {
                case ':':
                    if (_parse_YH(ch)) continue;
                    {
                        // ':' is legal only in a name, so an unescaped second ':' in a value
                        // fails.
                        if (st != PARSEST.PST_ATTNAME) return false;
                        string attname = _parse_reset_str_vernier();
                        _parse_attname.Push(attname);

                        _parse_pop_st(); _parse_push_st(PARSEST.PST_ATTVALUE);

                        continue;
                    }
                case '{':
                case '[':
                    if (_parse_YH(ch)) continue;
                    {
                        // A container opens only right after ':'. Any text between ':' and the
                        // bracket is discarded, and the name waits on _parse_attname until the
                        // close.
                        if (st != PARSEST.PST_ATTVALUE) return false;

                        _parse_pop_st();
                        _parse_reset_str_vernier();
                        _parse_array.Push(ch == '{' ? (QK_JsonMultipleValue)new QK_JsonValue_Map() : new QK_JsonValue_Array());
                        _parse_push_st(ch == '{' ? PARSEST.PST_MAP : PARSEST.PST_ARRAY);
                        _parse_push_st(PARSEST.PST_ATTNAME);

                        continue;
                    }
                case '}':
                case ']':
                    if (_parse_YH(ch)) continue;
                    {
                        if (!_parse_valueend(ch)) return false;
                        // The close must match the open container, so "{a:1]" fails.
                        if (_parse_curst() != (ch == '}' ? PARSEST.PST_MAP : PARSEST.PST_ARRAY)) return false;
                        _parse_pop_st();

                        QK_JsonMultipleValue pop_array = _parse_array.Pop();
                        // Popping the root means there is one close too many.
                        if (pop_array == m_pRootArray) return false;

                        // The finished container joins its parent only now, under the name saved
                        // at its ':'.
                        _parse_array.Peek().addValue(_parse_attname.Peek(), pop_array);
                        _parse_attname.Pop();
                        _parse_push_st(ch == '}' ? PARSEST.PST_MAPEND : PARSEST.PST_ARRAYEND);
                        continue;
                    }
                case '\\':
                    if (st != PARSEST.PST_ATTVALUE && st != PARSEST.PST_ATTNAME && 
                        st != PARSEST.PST_DYH && st != PARSEST.PST_SYH) return false;
                    _parse_push_st(PARSEST.PST_TRLT);
                    continue;
                case ',':
                    if (_parse_YH(ch)) continue;
                    {
                        // After a nested close there is no pending item, so ',' just starts the
                        // next name.
                        if (st == PARSEST.PST_ARRAYEND || st == PARSEST.PST_MAPEND)
                        {
                            _parse_pop_st();
                            _parse_reset_str_vernier();
                            _parse_push_st(PARSEST.PST_ATTNAME);
                        }
                        else
                        {
                            if (!_parse_valueend(ch)) return false;
                            _parse_push_st(PARSEST.PST_ATTNAME);
                        }
                        continue;
                    }
                // A single quote is literal inside double quotes, and a double quote is literal
                // inside single quotes. A quote may open only in a name or a value.
                case '\'':           
                    if (st == PARSEST.PST_SYH) {
                        _parse_str[_parse_str_vernier++] = ch;
                    }
                    else if (st == PARSEST.PST_DYH) _parse_pop_st();
                    else {
                        if (st != PARSEST.PST_ATTVALUE && st != PARSEST.PST_ATTNAME) return false;
                        _parse_push_st(PARSEST.PST_DYH);
                    }
                    continue;
                case '"':   
                    if (st == PARSEST.PST_DYH)                    
                            _parse_str[_parse_str_vernier++] = ch;                  
                    else if(st == PARSEST.PST_SYH) _parse_pop_st();
                    else
                    {
                        if (st != PARSEST.PST_ATTVALUE && st != PARSEST.PST_ATTNAME) return false;
                   
                        _parse_push_st(PARSEST.PST_SYH);
                    }
                    continue;
                default:
                    if (_parse_YH(ch)) continue;

                    _parse_addch(ch);
                    break;
            }
        } while (num < bufLen);

        // This is the root's implied close. Requiring exactly one container left rejects input
        // such as "a:{b:1", where a nested container is never closed.
        if (!_parse_valueend(m_pRootArray.GetValueType() == QK_JsonValue.VTYPE.VT_ARRAY ? ']' : '}')) return false;
        if (_parse_curst() != (m_pRootArray.GetValueType() == QK_JsonValue.VTYPE.VT_ARRAY ? PARSEST.PST_ARRAY : PARSEST.PST_MAP) ||
            _parse_array.Count!=1) return false;

        return true;
    }

    /// <summary>
    /// The line starts at 1 and counts only line feeds outside quotes and escapes. The column
    /// counts the characters read since the last such line feed.
    /// </summary>
    public void GetErrorInfo(out int out_line, out int out_column) 
    {
        out_line = _parse_curline;out_column = _parse_curcolumn;
    }

    /// <summary>
    /// Escapes with a backslash every character the parser treats as syntax. Names also escape
    /// spaces and tabs, because the parser drops leading blanks in a name. For example, "a:b" becomes
    /// "a\:b", which is one char longer for each escape. A null input is written as the literal
    /// text &lt;null&gt;.
    /// </summary>
    public static string format_s(string inv,bool isvalue)
    {
        if (inv == null) return "<null>";

        List<int> char_list = new List<int>();

        int len = inv.Length;
        int i = 0;

        // Values leave spaces and tabs unescaped because the parser keeps blanks inside a value.
        if (isvalue)
        {
            for (; i < len; i++)
            {
                char ch = inv[i];

                switch (ch)
                {
                    case '\\':
                    case '\r':case '\n':
                    case ':':case ',':
                    case '[': case ']': case '{': case '}':
                    case '\'':case '"':
                        char_list.Add(i);
                        break;
                }
            }
        }
        else
        {
            for (; i < len; i++)
            {
                char ch = inv[i];

                switch (ch)
                {
                    case '\\':
                    case '\r': case '\n':
                    case ':':case ',':
                    case '[': case ']': case '{': case '}':
                    case '"': case '\'':
                    case ' ': case '\t':
                        char_list.Add(i);
                        break;
                }
            }
        }

        if (char_list.Count == 0) return inv;

        char[] dest = new char[inv.Length + char_list.Count];

        int offset = 0; int start_idx = 0;

        foreach (int idx_add in char_list)
        {
            // tmpoffset is 0 when an escape directly follows the previous one. For "::" the list
            // is [0,1], nothing is copied between the two escapes, and the result is "\:\:".
            int tmpoffset = idx_add - start_idx;
            if (tmpoffset <= 0) start_idx = idx_add;
            else
            {
                for (; start_idx < idx_add; start_idx++)
                    dest[offset++] = inv[start_idx];
            }

            dest[offset++] = '\\';
            dest[offset++] = inv[start_idx++];
        }

        if (start_idx < inv.Length)
        {
            for (int j= inv.Length;start_idx<j;start_idx++)
                dest[offset++] = inv[start_idx];
        }

        return new string(dest);
    }
   
}
