/*
 * Exposes a title texture slot and a description label for editor wiring.
 */
using Godot;
using Godot.Collections;

public partial class JackpotDisplaySquare : TextureRect
{
    [Export]
    public TextureRect titleDisplay;
    [Export]
    public Label descDisplay;
}
