using Godot;
using System.Text.Json;

// This is a simple node that will show or hide a pointer based on the state
// of a given tutorial counter.

public partial class TutorialPointerSimple : AnimatedSprite2D
{
	[Export] private TutorialCounter tutorialCounter = TutorialCounter.TUTORIAL_SUSHI_BTN;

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
		Play();
	}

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
