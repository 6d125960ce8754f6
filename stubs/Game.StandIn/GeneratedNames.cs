// Stand-in for what Godot's C# source generator writes for game scripts: only the names that
// src/ refers to. (The engine stand-in has no source generator.)
using Godot;

public partial class CrossoverManager
{
    public class MethodName
    {
        public static readonly StringName OnCrossoverResult = "OnCrossoverResult";
    }
}
