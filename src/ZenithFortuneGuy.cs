/*
 * Removes itself unless new-game-plus is above zero; otherwise its button toggles the zenith UI.
 */
using Godot;

public partial class ZenithFortuneGuy : Node2D
{
	[Export] private TextureButton button;
	[Export] private ZenithManager zenithUi;

    public override void _Ready()
	{
        if (PlayerDataManager.GetNewGamePlus() <= 0)
		{
			Hide();
			QueueFree();
			return;
		}

		button.Pressed += zenithUi.Toggle;
    }
}
