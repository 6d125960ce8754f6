using Godot;
using System.Text.Json;

// This is a simple 'scene' that exists to provide opportunities to visit a
// scene once. It will check a tutorial counter to see if it has been visited
// already and free itself if so. Otherwise will stay up indefinitely.

public partial class TutorialSimple : Node2D
{
	/// <summary>
	/// Each placed instance sets its own counter in the editor; this default covers only one case.
	/// </summary>
	[Export] private TutorialCounter tutorialCounter = TutorialCounter.TUTORIAL_SUSHI_INSTRUCTIONS;

	public override void _Ready()
	{
		// Check to see if we can self-destruct
		if (PlayerDataManager.GetTutCounter(tutorialCounter) > 0)
		{
			Visible = false;
			PrepDelete();
			return;
		}

		// Otherwise start up
		Visible = true;
	}

	/// <summary>
	/// The screen stays up until the counter above zero is saved, then frees itself on the next
	/// frame.
	/// </summary>
	public override void _Process(double delta)
	{
		if (!Visible)
		{
			return;
		}

		// Check to see if we can self-destruct
		if (PlayerDataManager.GetTutCounter(tutorialCounter) > 0)
		{
			PrepDelete();
		}
	}

	private void PrepDelete()
	{
		QueueFree();
	}
}
