/*
 * Editor-enabled panel whose icon TextureRect shows the exported texture once the node is ready.
 */
using Godot;

[Tool]
public partial class LeftPanelDisplay : Control
{
    [Export] public Control visControl;
    [Export] public Texture2D iconTex;
    [Export] public TextureRect iconDisplay;
	[Export] public SpriteNumberControlNode multiplierDislpay;

    public override void _Ready()
    {
        iconDisplay.Texture = iconTex;

        Godot.Engine.IsEditorHint();
        
    }

}
