/*
 * Moves the child container down by pushAmount while the button is held, checking each frame.
 */
using Godot;

public partial class PushableButton : TextureButton
{
    [Export]
    Control childContainer;
    [Export]
    float pushAmount;
    bool wasButtonPressed;
    public override void _Ready()
    {
        KeepPressedOutside = true;
    }
    public override void _Process(double delta)
    {
        // Only moves the container when the pressed state changes.
        if (ButtonPressed != wasButtonPressed)
        {
            wasButtonPressed = ButtonPressed;
            // For example, with pushAmount 4, pressing gives (0, 4) and releasing gives (0, 0),
            // which also resets x to 0.
            childContainer.Position = new Vector2(0, ButtonPressed ? pushAmount : 0);
        }
    }
}
