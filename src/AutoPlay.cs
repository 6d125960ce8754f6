/*
 * Starts the sprite's animation once the node is ready in the scene.
 */
using Godot;
using Godot.Bridge;

public partial class AutoPlay : AnimatedSprite2D
{
    public override void _Ready()
    {
        // No name given, so the currently selected animation plays.
        Play();
    }
}
