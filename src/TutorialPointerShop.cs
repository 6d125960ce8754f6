using Godot;
using System.Text.Json;

// This is a convenience script and scene to manage the positioning of the
// shop tutorial pointer. This must live in its own scene because the main
// scene is always loaded.

public partial class TutorialPointerShop : AnimatedSprite2D
{
	private TutorialCounter tutorialCounter = TutorialCounter.TUTORIAL_SHOP;

	/// <summary>
	/// Currency index zero must reach this amount before the pointer appears, so it only shows once
	/// the player can afford a purchase.
	/// </summary>
	private const int FIRST_UPGRADE_COST = 8;

	public override void _Ready()
	{
		Visible = false;

		// Check if this can be deleted right off the bat
		if (PlayerDataManager.GetTutCounter(tutorialCounter) > 0)
		{
			PrepDelete();
		}
	}

	public override void _Process(double delta)
	{
		if (!Visible)
		{
			// Check to see if we should start
			if (PlayerDataManager.GetTutCounter(tutorialCounter) <= 0 &&
				PlayerDataManager.GetCurrency(0) >= FIRST_UPGRADE_COST)
			{
				Visible = true;
				Play();
			}
			// Returning here delays the completion check to a later frame after the pointer
			// becomes visible.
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
