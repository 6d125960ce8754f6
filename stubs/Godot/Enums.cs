// Stand-in for the Godot engine (written from its callers in this project, not from Godot's source).
// Enums shared across the API (only the members in use here), and TextServer's enums.
using System;

namespace Godot;

public enum Error : long
{
    Ok = 0,
    Failed = 1,
    Unavailable = 2,
    FileNotFound = 7,
    FileBadPath = 9,
    FileNoPermission = 10,
    FileCantOpen = 12,
    FileCantWrite = 13,
    FileCantRead = 14,
    FileCorrupt = 16,
    FileEof = 18,
    CantOpen = 19,
    CantCreate = 20,
    Timeout = 24,
    CantConnect = 25,
    InvalidData = 30,
    InvalidParameter = 31,
    AlreadyExists = 32,
    DoesNotExist = 33,
    MethodNotFound = 37,
    ParseError = 43,
    Busy = 44,
}

public enum PropertyHint : long
{
    None = 0,
    Range = 1,
    Enum = 2,
    Flags = 6,
    File = 13,
    Dir = 14,
    MultilineText = 18,
    PlaceholderText = 20,
}

public enum HorizontalAlignment : long
{
    Left = 0,
    Center = 1,
    Right = 2,
    Fill = 3,
}

public partial class TextServer : RefCounted
{
    internal TextServer() { }

    [Flags]
    public enum JustificationFlag : long
    {
        None = 0,
        Kashida = 1,
        WordBound = 2,
        TrimEdgeSpaces = 4,
        AfterLastTab = 8,
        ConstrainEllipsis = 16,
        SkipLastLine = 32,
        SkipLastLineWithVisibleChars = 64,
        DoNotSkipSingleLine = 128,
    }

    public enum Direction : long
    {
        Auto = 0,
        Ltr = 1,
        Rtl = 2,
        Inherited = 3,
    }

    public enum Orientation : long
    {
        Horizontal = 0,
        Vertical = 1,
    }
}
