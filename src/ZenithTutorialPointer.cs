/*
 * Shows an animated pointer only while new-game-plus is above zero and the zenith tutorial is
 * unfinished, and queues itself for freeing once the tutorial is finished.
 */
using Godot;

public partial class ZenithTutorialPointer : AnimatedSprite2D {
	public override void _Ready() {
		// if the player isn't ready, don't show this
		if (PlayerDataManager.GetNewGamePlus() <= 0 || PlayerDataManager.ZenithTutorialFinished()) {
			Visible = false;
			PrepDelete();
		} else {
			Visible = true;
			Play();
		}
	}

	public override void _Process(double delta) {
		if (!Visible) {
			return;
		}

		if (PlayerDataManager.ZenithTutorialFinished()) {
			PrepDelete();
		}
	}

	private void PrepDelete() {
		QueueFree();
	}
}
