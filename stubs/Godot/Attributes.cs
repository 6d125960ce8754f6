// Stand-in for the Godot engine (written from its callers in this project, not from Godot's source).
// The attributes scripts carry. Here they only mark code; nothing reads them.
using System;

namespace Godot;

/// <summary>A member the editor shows and a scene sets (a test sets it instead).</summary>
[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
public sealed class ExportAttribute : Attribute
{
    public ExportAttribute(PropertyHint hint = PropertyHint.None, string hintString = "")
    {
    }
}

/// <summary>A script that also runs in the editor (the stand-in is never the editor).</summary>
[AttributeUsage(AttributeTargets.Class)]
public sealed class ToolAttribute : Attribute
{
}

[AttributeUsage(AttributeTargets.Class)]
public sealed class ScriptPathAttribute : Attribute
{
    public ScriptPathAttribute(string path) { }
}
