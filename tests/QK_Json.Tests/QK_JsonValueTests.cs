/*
 * Builds containers through the add, remove and Clear calls, then checks what ToString writes in
 * compact and readable form. It also checks string and hex lookups, and checks that Clone gives a
 * copy whose nested containers are independent of the original. Text written in either form must
 * parse back to the same compact text.
 */
using Xunit;

public class QK_JsonValueTests
{
    [Fact]
    public void WritesEscapedTextThatParsesBack()
    {
        var map = new QK_JsonValue_Map();
        var list = new QK_JsonValue_Array();
        map.addStrValue("a b", " x:y,'z\"[]{}\\\r\n");
        map.addStrValue("n", null);
        map.addValue("l", list);
        list.addStrValue("", "");
        list.addStrValue("k", "v");
        list.addValue("m", new QK_JsonValue_Map());

        // Every delimiter, quote, backslash, CR and LF in a value or name is written behind a
        // backslash. A null value is written as <null>, and the empty-named, empty list entry
        // leaves only its comma.
        Assert.Equal("a\\ b: x\\:y\\,\\'z\\\"\\[\\]\\{\\}\\\\\\\r\\\n,n:<null>,l:[,k:v,m:{}]", map.ToString());
        // Readable output puts ",\r\n" between entries and indents each entry with a tab per
        // nesting level.
        Assert.Equal("a\\ b: x\\:y\\,\\'z\\\"\\[\\]\\{\\}\\\\\\\r\\\n,\r\nn:<null>,\r\nl:[\r\n\t,\r\n\tk:v,\r\n\tm:{\r\n\r\n\t}\r\n]",
            map.ToString(true));

        // Adding under an existing name replaces the null value, so the round trip below compares
        // only strings.
        map.addStrValue("n", "");
        foreach (bool readability in new[] { false, true })
        {
            var copy = new QK_JsonValue_Map();
            Assert.True(copy.Parse(map.ToString(readability)));
            Assert.Equal(map.ToString(), copy.ToString());
        }
    }

    [Fact]
    public void EmptyValuesAreWrittenAsBareNamesUnlessTheNameIsEmptyToo()
    {
        var map = new QK_JsonValue_Map();
        map.addStrValue("", "");
        Assert.Equal(":", map.ToString());

        map.addStrValue("a", "");
        // An empty value is written as the bare name "a", while the lone empty entry shrinks to
        // nothing before the comma.
        Assert.Equal(",a", map.ToString());
        Assert.True(map.Parse(map.ToString()));
        Assert.Equal(new[] { ":", "a:" }, QK_JsonParserTests.Items(map));

        var list = new QK_JsonValue_Array();
        list.addStrValue("", "");
        Assert.Equal(":", list.ToString());
    }

    [Fact]
    public void EditsMapsAndLists()
    {
        var map = new QK_JsonValue_Map();
        map.addStrValue("a", "1");
        // A second add under the same name on a map replaces the value.
        map.addStrValue("a", "2");
        map.addValue("b", new QK_JsonValue_Array());
        map.removeValue("b");
        // Removing a name that is absent changes nothing.
        map.removeValue("missing");
        Assert.Equal(new[] { "a:2" }, QK_JsonParserTests.Items(map));

        var list = new QK_JsonValue_Array();
        list.addStrValue("a", "1");
        list.addStrValue("a", "2");
        list.addStrValue("b", "3");
        list.RemoveAt(0);
        // After the first RemoveAt, only two entries remain, so index 2 and index -1 are ignored
        // without an exception.
        list.RemoveAt(2);
        list.RemoveAt(-1);
        Assert.Equal(new[] { "a:2", "b:3" }, QK_JsonParserTests.Items(list));

        list.Clear();
        Assert.Equal(0, list.Count);
    }

    [Fact]
    public void ReadsStringsAndHexBytes()
    {
        var map = new QK_JsonValue_Map();
        byte[] bytes;
        map.Parse("h:0aff,m:{x:1}");

        // StrValue gives null both for a container entry and for a missing name.
        Assert.Null(map.StrValue("m"));
        Assert.Null(map.StrValue("missing"));
        Assert.True(map.ByteArrayValue("h", out bytes));
        // The two-digit pairs "0a" and "ff" become 0x0A and 0xFF.
        Assert.Equal(new byte[] { 0x0A, 0xFF }, bytes);
        Assert.False(map.ByteArrayValue("missing", out bytes));
        Assert.Null(bytes);
    }

    [Fact]
    public void CloneIsIndependentOfTheOriginal()
    {
        var map = new QK_JsonValue_Map();
        map.Parse("a:{b:[x:1]}");

        // Changes to the nested list and map of the copy must not reach the original.
        var copy = (QK_JsonValue_Map)map.Clone();
        var inner = (QK_JsonValue_Map)copy["a"];
        ((QK_JsonValue_Array)inner["b"]).addStrValue("y", "2");
        inner.addStrValue("c", "3");

        Assert.Equal("a:{b:[x:1]}", map.ToString());
        Assert.Equal("a:{b:[x:1,y:2],c:3}", copy.ToString());
    }
}
