using Godot;
using System.Text.Json;

// This is a convenience script and scene to manage the positioning of the
// 'secret shop' tutorial pointer. This must live in its own scene because
// the main scene is always loaded.

public partial class TutorialPointerRatSecretShop : AnimatedSprite2D, LevelUpListener
{
	private TutorialCounter tutorialCounter = TutorialCounter.TUTORIAL_DART_SECRET_SHOP;
	/// <summary>
	/// The pointer stays hidden until this upgrade has a level above zero.
	/// </summary>
	private UpgradeIndex REVEAL_ON_UPGRADE_INDEX = UpgradeIndex.DartsSecretShop;

	[Export] private Node2D targetToFollow;
	[Export] private Vector2 offsetFromTarget;

	public override void _Ready()
	{
		Visible = false;
		PlayerDataManager.AddListener(this);
		// Run the check once at startup, since a pointer whose upgrade is already owned would
		// otherwise wait for the next level-up before showing.
		OnLevelUp(PlayerDataManager.GetAllUpgradeLevels());
	}

	public override void _ExitTree()
	{
		// Unregister here so the manager does not keep calling a freed node after QueueFree.
		PlayerDataManager.RemoveListener(this);
	}

	public override void _Process(double delta)
	{
		// While hidden, no follow or cleanup happens here; the level-up check is what reveals it.
		if (!Visible)
		{
			return;
		}

		// Check to see if we can self-destruct
		if (PlayerDataManager.GetTutCounter(tutorialCounter) > 0)
		{
			PrepDelete();
			return;
		}

		// Attempt to move to position
		Position = targetToFollow.Position + offsetFromTarget;
	}

	private void PrepDelete()
	{
		QueueFree();
	}

	public void OnLevelUp(long[] upgradeLevels)
	{
		if (PlayerDataManager.GetUpgradeLevel(REVEAL_ON_UPGRADE_INDEX) > 0)
		{
			// Check to see if we can self-destruct
			if (PlayerDataManager.GetTutCounter(tutorialCounter) > 0)
			{
				PrepDelete();
				return;
			}

			// Otherwise start up
			Visible = true;
			Position = targetToFollow.Position + offsetFromTarget;
			Play();
		}
	}
}
