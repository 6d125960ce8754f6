/*
 * Scales the icon up while the node is selected and back down when deselected, easing between 1
 * and 10/9 over half a second. Nothing animates while the node is hidden or inactive.
 */
using Godot;

public partial class GumballNode : Control
{
	[Export]
	public TextureButton button;
	[Export]
	public Sprite2D icon;
	[Export]
	public SpriteNumberControlNode countDisplay;
	[Export]
	internal int fontIndex;
	const float DURATION = 0.5f;
	float timer;
	
	internal bool active, selected;

	public override void _Ready()
	{
		// Passes the exported font choice to the count display once, at startup.
		countDisplay.fontIndex = fontIndex;
	}

	public override void _Process(double delta)
	{
		if (!Visible) return;
		if (!active) return;

		
		bool updateScaling = false;

		// animate
		if (selected) {
			if (timer < DURATION) {
				timer += (float)delta;
				// Clamping holds the timer at each end, so the scale stops updating once fully
				// grown or shrunk.
				if (timer > DURATION) {
					timer = DURATION;
				}
				updateScaling = true;
			}
		} else {
			if (timer > 0) {
				timer -= (float)delta;
				if (timer < 0) {
					timer = 0;
				}
				updateScaling = true;
			}
		}

		if (updateScaling) {
			float time = timer / DURATION;
			float scale = Utils.smoothstep(1, 1 + 1/9f, time);
			icon.Scale = new Vector2(scale, scale);
		}
	}

	
}
