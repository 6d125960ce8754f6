// Stand-in for the Godot engine (written from its callers in this project, not from Godot's source).
// Godot.Bridge: the engine's script registration. src/AutoPlay.cs imports this namespace; the
// native entry (src/GodotPlugins) that registers scripts is not part of the stand-in build, and
// the stand-in needs no registration, so this does nothing.
namespace Godot.Bridge;

public static class ScriptManagerBridge
{
}
