/*
 * Base for containers that hold named values, with parse entry points that fill the container
 * itself. Every overload reaches the char[] version, which runs a new QK_JsonParser with this
 * container as the root and passes out its line and column on failure. Without add mode the
 * container is emptied first; with add mode, parsed items are merged into the current ones.
 */
using System.Collections;
using System.Collections.Generic;

public abstract class QK_JsonMultipleValue : QK_JsonValue, IEnumerable
{
    public abstract void addValue(string key, QK_JsonValue v);
    public abstract void addStrValue(string key, string v);
    public abstract void Clear();
    public abstract IEnumerator GetEnumerator();
    public abstract int Count { get; }

    public bool Parse(string code, bool is_addmode, out int out_errline, out int out_errcolumn)
    {
        char[] codebuf = code.ToCharArray();

        return Parse(codebuf, 0, codebuf.Length, is_addmode, out out_errline, out out_errcolumn);
    }

    public bool Parse(char[] codeBuf, int startIndex, int BufLen, bool is_addmode, out int out_errline, out int out_errcolumn)
    {
        QK_JsonParser User_JP = new QK_JsonParser();

        if (!User_JP.Parse(this, codeBuf, startIndex, BufLen, is_addmode)) {
            User_JP.GetErrorInfo(out out_errline, out out_errcolumn);
            return false;
        }

        // Both positions are -1 on success.
        out_errline = out_errcolumn = -1;
        return true;
    }

    public bool Parse(string code)
    {
        int no_use1, no_use2;
        return Parse(code, false, out no_use1, out no_use2);
    }

    public bool Parse(char[] codeBuf, int startIndex, int BufLen)
    {
        int no_use1, no_use2;
        return Parse(codeBuf, startIndex, BufLen, false, out no_use1, out no_use2);
    }
    public bool Parse(char[] codeBuf)
    {
        int no_use1, no_use2;
        return Parse(codeBuf, 0, codeBuf.Length,false, out no_use1, out no_use2);
    }
}
