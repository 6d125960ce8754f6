/*
 * Holds references to one bar's sprites, labels and number display, assigned in the editor, plus a
 * public unlocked flag.
 */
using Godot;


public partial class AbbacusBar : Node2D
{
    [Export]
    public Sprite2D ticketIcon, Bar;
    [Export]
    public Control detailsContainerA, detailsContainerB;
    [Export]
    public Label nameLabel;
    [Export]
    public SpriteNumberControlNode levelVal;
    [Export]
    public Label multiLabel, expLabel;
    
    public bool unlocked;
}
