/// <summary>
/// Base of the value tree: strings, arrays and maps share serialization, a type query and deep
/// copying, with output starting at indent depth 0.
/// </summary>
public abstract class QK_JsonValue
{
    public enum VTYPE { VT_NONE, VT_ARRAY, VT_MAP, VT_STR };

    public string ToString(bool readability)
    {
        return _toString(readability,0);
    }

    public override string ToString()
    {
        return _toString(false, 0);
    }

    internal abstract string _toString(bool readability, int slayer);

    public abstract VTYPE GetValueType();

    public abstract QK_JsonValue Clone();
}
