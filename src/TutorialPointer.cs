/*
 * Reveals and plays a pointer once the exported upgrade's level is above zero, or frees the node
 * instead when the exported tutorial counter is above zero; a visible pointer also frees itself
 * when that counter rises.
 */
using Godot;

[ScriptPath("res://src/TutorialPointer.cs")]
public partial class TutorialPointer : AnimatedSprite2D, LevelUpListener
{
	[Export]
	private TutorialCounter tutorialCounter = TutorialCounter.TUTORIAL_SUSHI_BTN;

	[Export]
	private UpgradeIndex REVEAL_ON_UPGRADE_INDEX = UpgradeIndex.SushiChangeStart;

	public override void _Ready()
	{
		Visible = false;
		PlayerDataManager.AddListener(this);
		// Also checks at load, so an upgrade bought earlier shows the pointer without a new
		// level-up.
		OnLevelUp(PlayerDataManager.GetAllUpgradeLevels());
	}

	public override void _ExitTree()
	{
		PlayerDataManager.RemoveListener(this);
	}

	public override void _Process(double delta)
	{
		if (!Visible) return;

		if (PlayerDataManager.GetTutCounter(tutorialCounter) > 0) {
			PrepDelete();
		}
	}

	void PrepDelete() {
		QueueFree();
	}

	public void OnLevelUp(long[] upgradeLevels)
	{
		if (PlayerDataManager.GetUpgradeLevel(REVEAL_ON_UPGRADE_INDEX) > 0) {
			if (PlayerDataManager.GetTutCounter(tutorialCounter) > 0) {
				PrepDelete();
			}
			else {
				Visible = true;
				Play();
			}
		}
	}
}
