/*
 * A toggle button that stays hidden until the movement-mittens upgrade is owned. Pressing it flips
 * boardMoveActive and brightens the button while the mode is on.
 */
using Godot;

public partial class MoveMittens : Control, LevelUpListener, WorldChangeListener {
	[Export] private TextureButton button;
	[Export] private Node2D display;
	public bool boardMoveActive;

	public override void _Ready () {
		Visible = false;
		button.Pressed += pressed;
		WorldController.AddWorldListener(this);
		PlayerDataManager.AddListener(this);
		// Runs once at start so an already-owned upgrade shows the button immediately.
		OnLevelUp(PlayerDataManager.GetAllUpgradeLevels());
	}

	public override void _ExitTree () {
		PlayerDataManager.RemoveListener(this);
		WorldController.ClearWorldListener(this);
	}

	public void OnLevelUp ( long[] upgradeLevels ) {
		// Only ever shows the button, and never hides it again.
		if ( !Visible && PlayerDataManager.GetUpgradeLevel(UpgradeIndex.SushiMovementMittens) > 0 ) {
			Visible = true;
		}
	}

	public void OnWorldChange () {
		// Leaving world 3 turns the mode off and restores the normal tint.
		if ( boardMoveActive && WorldController.CURRENT_WORLD != 3 ) {
			boardMoveActive = false;
			Modulate = Utils.DEFAULT_COLOR;
		}
	}

	void pressed () {
		boardMoveActive = !boardMoveActive;
		Modulate = boardMoveActive ? new Color(1.4f, 1.4f, 1.4f, 1f) : Utils.DEFAULT_COLOR;
	}
}
