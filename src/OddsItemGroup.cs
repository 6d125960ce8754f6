/*
 * Exposes a label and an icon set in the editor, with no logic of its own.
 */
using Godot;

public partial class OddsItemGroup : Control
{
	[Export]
	public Label label;

	[Export]
	public TextureRect icon;
}
