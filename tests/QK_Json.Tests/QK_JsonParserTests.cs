/*
 * Runs the container parser over short texts and checks either the entries it builds or the line
 * and column a failed parse reports. Items flattens one level of a container into "name:value"
 * strings, and the value tests reuse it. The tests cover three Parse overloads: text alone, text
 * with an add flag and out position, and a char buffer with a start and length.
 */
using System.Collections.Generic;
using Xunit;

public class QK_JsonParserTests
{
    // Lists the entries of a container as "name:value", with "{n}" or "[n]" for a nested one of n entries.
    internal static List<string> Items(QK_JsonMultipleValue v)
    {
        var items = new List<string>();
        foreach (KeyValuePair<string, QK_JsonValue> ii in v)
        {
            var nested = ii.Value as QK_JsonMultipleValue;
            // Any entry that is not a container is cast to QK_JsonValue_Str, so another value type
            // would throw InvalidCastException here.
            if (nested == null) items.Add(ii.Key + ":" + (string)(QK_JsonValue_Str)ii.Value);
            else items.Add(ii.Key + (nested is QK_JsonValue_Map ? "{" + nested.Count + "}" : "[" + nested.Count + "]"));
        }
        return items;
    }

    [Fact]
    public void ParsesMapRoot()
    {
        var map = new QK_JsonValue_Map();

        // Repeated name "a" keeps its last value 3, so the map holds three entries: a, b and d.
        Assert.True(map.Parse("a:1,b:{c:2},d:[x,y],a:3"));
        Assert.Equal("3", map.StrValue("a"));
        Assert.Equal("2", ((QK_JsonValue_Map)map["b"]).StrValue("c"));
        // List items without a colon become names with empty values, hence "x:".
        Assert.Equal(new[] { "x:", "y:" }, Items((QK_JsonValue_Array)map["d"]));
        Assert.Equal(3, map.Count);
    }

    [Fact]
    public void ParsesListRootInOrderWithRepeatedNames()
    {
        var list = new QK_JsonValue_Array();

        // Unlike the map, the list keeps the order of its entries and keeps both entries named
        // "b".
        Assert.True(list.Parse("b:1,a,b:2"));
        Assert.Equal(new[] { "b:1", "a:", "b:2" }, Items(list));
    }

    /// <summary>
    /// Lines count from 1, and the column is the failing character's 1-based place on its line; for
    /// example, the "}" in "a:1}" is at column 4.
    /// </summary>
    [Theory]
    [InlineData("a:1}", 1, 4)]         // a closing bracket for the root
    [InlineData("a:1,\nb:'x", 2, 4)]  // an unclosed quote
    [InlineData("a:[x,\ny", 2, 1)]     // an unclosed bracket
    [InlineData("a:b:c", 1, 4)]        // ':' in a value
    [InlineData("a:[x]\"y\"", 1, 6)]   // a quote after a closed container
    [InlineData("", 1, 0)]
    public void ReportsWhereBadInputFails(string code, int line, int column)
    {
        int l, c;

        Assert.False(new QK_JsonValue_Map().Parse(code, false, out l, out c));
        Assert.Equal(new[] { line, column }, new[] { l, c });
    }

    [Fact]
    public void ReportsNoPositionOnSuccess()
    {
        int l, c;

        Assert.True(new QK_JsonValue_Array().Parse("x", false, out l, out c));
        // A successful parse sets both out values to -1.
        Assert.Equal(new[] { -1, -1 }, new[] { l, c });
    }

    [Fact]
    public void AddModeKeepsEntriesElseClears()
    {
        var map = new QK_JsonValue_Map();
        int l, c;

        map.Parse("a:1");
        // With the add flag true, the entries already parsed stay and the new ones follow them.
        Assert.True(map.Parse("b:2", true, out l, out c));
        Assert.Equal(new[] { "a:1", "b:2" }, Items(map));
        // With the flag false, the old entries are cleared first.
        Assert.True(map.Parse("c:3", false, out l, out c));
        Assert.Equal(new[] { "c:3" }, Items(map));
    }

    [Fact]
    public void ParsesOnlyTheWindowOfABuffer()
    {
        var map = new QK_JsonValue_Map();
        char[] buf = "}}a:1,b:2,c:3".ToCharArray();

        // Start 2 and length 7 cover "a:1,b:2" only, so the leading braces and ",c:3" are never
        // read.
        Assert.True(map.Parse(buf, 2, 7));
        Assert.Equal(new[] { "a:1", "b:2" }, Items(map));
        // Start 6 plus length 8 reaches index 14, past the 13-character buffer, so the parse
        // fails.
        Assert.False(map.Parse(buf, 6, 8));
    }

    [Fact]
    public void QuotesAndBackslashesEscape()
    {
        var map = new QK_JsonValue_Map();

        // Either quote encloses text in which the other quote, commas, colons and brackets are
        // literal, and a backslash makes the next character literal, even outside quotes.
        Assert.True(map.Parse("a:'x,\"y:[\\'',\"b c\":\"p'q\",d\\:e:f\\,g\\\\"));
        Assert.Equal(new[] { "a:x,\"y:['", "b c:p'q", "d:e:f,g\\" }, Items(map));
    }

    [Fact]
    public void BlanksAreDroppedBeforeNamesAndAfterALineBreak()
    {
        var map = new QK_JsonValue_Map();

        // Values keep their blanks; after a newline in a token the rest of the token is dropped.
        Assert.True(map.Parse("\t a b: 1 ,c:2\r\n\tjunk,\r\nd"));
        // Blanks before "a b" are dropped, while the value keeps its own " 1 ".
        Assert.Equal(new[] { "a b: 1 ", "c:2", "d:" }, Items(map));
    }

    [Fact]
    public void StrayTextAfterAContainerIsDropped()
    {
        var map = new QK_JsonValue_Map();

        // After "]" or "}", everything up to the next comma is skipped, including "y" and the
        // newline.
        Assert.True(map.Parse("a:[x]junk,b:{}y\n,c:1"));
        Assert.Equal(new[] { "a[1]", "b{0}", "c:1" }, Items(map));
    }

    [Fact]
    public void EmptyNestedContainersStayEmpty()
    {
        var map = new QK_JsonValue_Map();

        Assert.True(map.Parse("a:{},b:[]"));
        Assert.Equal(new[] { "a{0}", "b[0]" }, Items(map));
        Assert.Equal("a:{},b:[]", map.ToString());
        // Parsing again without the add flag replaces "a" with a list.
        Assert.True(map.Parse("a:[x]"));
        Assert.Equal(new[] { "x:" }, Items((QK_JsonValue_Array)map["a"]));
    }

    [Fact]
    public void TextBeforeABracketDoesNotLeakIntoTheFirstName()
    {
        var map = new QK_JsonValue_Map();

        // The blank before each bracket is dropped, but the blank inside "c: 1" stays.
        Assert.True(map.Parse("a: [x], b: {c: 1}"));
        Assert.Equal(new[] { "x:" }, Items((QK_JsonValue_Array)map["a"]));
        Assert.Equal(new[] { "c: 1" }, Items((QK_JsonValue_Map)map["b"]));
    }
}
