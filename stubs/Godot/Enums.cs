// Stand-in for the Godot engine (written from its callers in this project, not from Godot's source).
// Enums shared across the API (only the members in use here), and TextServer's enums.
using System;

namespace Godot;

public enum Error : long
{
    Ok = 0,
    Failed = 1,
    FileNotFound = 7,
    FileNoPermission = 10,
    FileCantWrite = 13,
    InvalidParameter = 31,
    ParseError = 43,
}

public enum PropertyHint : long
{
    None = 0,
}

public enum HorizontalAlignment : long
{
    Left = 0,
    Fill = 3,
}

public partial class TextServer : RefCounted
{
    internal TextServer() { }

    [Flags]
    public enum JustificationFlag : long
    {
        Kashida = 1,
        WordBound = 2,
    }

    public enum Direction : long
    {
        Auto = 0,
    }

    public enum Orientation : long
    {
        Horizontal = 0,
    }
}
