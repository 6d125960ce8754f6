/*
 * Shows or hides the player display from any code through a static instance stored in _Ready.
 */
using Godot;

public partial class PlayerVis : Node
{
    [Export]
    Node2D playerDisplay;
    static PlayerVis instance;
    public override void _Ready()
    {
        instance = this;
    }

    public static void SetPlayerVisibility(bool shouldBeVisible)
    {
        // Needs _Ready to have run first, or instance is null.
        instance.playerDisplay.Visible = shouldBeVisible;
    }
}
