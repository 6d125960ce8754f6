/*
 * Horizontal position limits that turn walking enemies around.
 */
using Godot;

public class EndConfig
{
	internal const float LeftBound = 75, RightBound = 900;
}
