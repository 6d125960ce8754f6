/*
 * Drives the auto-scratch switch. A press flips the stored setting, and each frame moves a timer
 * toward 0 or 0.35 seconds. That timer sets the knob's x between 63 and 110 and the green button's
 * opacity.
 */
using Godot;

public partial class AutoScratchToggleUi : Sprite2D
{
	[Export] private TextureButton toggleButton;
	[Export] private Node2D movingElement;
	[Export] private Sprite2D greenButton;
	private const float ADJUST_DURATION = 0.35f;
	private float adjustTimer = 0;
	private bool shouldBeOn;

	public override void _Ready()
	{
		shouldBeOn = PlayerDataManager.GetAutoScratchOn();
		toggleButton.Pressed += () => {
			// Reads the stored value rather than shouldBeOn, so each press flips the saved
			// setting.
			var isAutoScratchOn = !PlayerDataManager.GetAutoScratchOn();
			PlayerDataManager.SetAutoScratchMode(isAutoScratchOn);
			shouldBeOn = isAutoScratchOn;
		};
	}

	public override void _Process(double delta)
	{
		var adjusting = false;
		if (shouldBeOn && adjustTimer < ADJUST_DURATION) {
			adjustTimer += (float) delta;
			adjusting = true;
		} else if (!shouldBeOn && adjustTimer > 0) {
			adjustTimer -= (float) delta;
			adjusting = true;
		}
		if (adjusting) {
			// The clamp absorbs a frame's delta overshooting either end.
			adjustTimer = Utils.clamp(adjustTimer, 0, ADJUST_DURATION);
			var pos = adjustTimer / ADJUST_DURATION;
			movingElement.Position = new Vector2(Utils.smoothstep(63, 110, pos), movingElement.Position.Y);
			greenButton.SelfModulate = new Color(1, 1, 1, Utils.smoothstep(0, 1, pos));
		}
	}
}
