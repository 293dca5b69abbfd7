using System;
using System.IO;

/// <summary>
/// Reads the file named by the first argument as a map root and prints its readable form, or the
/// line and column where the parse failed.
/// </summary>
public static class Program
{
    public static int Main(string[] args)
    {
        string code = File.ReadAllText(args[0]);
        QK_JsonValue_Map root = new QK_JsonValue_Map();
        int line, column;

        if (!root.Parse(code, false, out line, out column))
        {
            Console.WriteLine("parse error at line " + line + ", column " + column);
            return 1;
        }

        Console.WriteLine(root.ToString(true));
        return 0;
    }
}
