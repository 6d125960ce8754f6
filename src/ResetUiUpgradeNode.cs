/*
 * Reset panel entry that shows its exported icon at ready and exposes a level display.
 */
using Godot;


[Tool]
public partial class ResetUiUpgradeNode : Control
{
    [Export] Texture2D icon;

    [Export] TextureRect iconDisplay;
    [Export] public SpriteNumberControlNode lvlDisplay;

    public override void _Ready()
    {
        iconDisplay.Texture = icon;
    }
}
