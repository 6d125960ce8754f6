/*
 * Holds tier and level icon textures, reached through a static instance set on ready.
 */
using Godot;

public partial class SushiShared : Node
{
	[Export]
	public Texture2D[] tierIcons;
	[Export]
	public Texture2D[] levelIcons;

	public static SushiShared instance;

	public override void _Ready()
	{
		instance = this;
	}
}
