/*
 * Holds exported references to one secret shop entry's button, labels, level and cost displays,
 * and cost icon.
 */
using Godot;
using Godot.Collections;

public partial class SecretShopItem : Node
{
    [Export] public TextureButton upgradeButton;
	[Export] public Label nameDisplay;
	[Export] public Label descDisplay;
	[Export] public SpriteNumberControlNode levelDisplay;
	[Export] public SpriteNumberControlNode costDisplay;
	[Export] public TextureRect costIcon;

}
