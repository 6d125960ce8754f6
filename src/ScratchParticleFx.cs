/*
 * Each piece picks a random velocity and spin in _Ready, then stays hidden and idle until Activate
 * records its position as the origin. Once active, it follows a parabola with downward gravity,
 * spins, shrinks toward 20% scale, fades after half a second and frees itself after 2.1 seconds.
 */
using Godot;

/** 
 * A confetti piece that flies off in a random direction once activated.
**/
public partial class ScratchParticleFx: Sprite2D {
	private const float DURATION = 2.1f;
	private const float START_FADE = 0.5f;
	private bool active;
	private float activeTime;
	private Vector2 velocity;
	private float rVel;
	private Vector2 start;
	
	public override void _Ready() {
		// Horizontal component is in −1..1 and upward up to 0.5, scaled by 0.5–1.5 times 48.
		velocity = new Vector2(GD.Randf() * 2 - 1, -GD.Randf() * 0.5f) * (GD.Randf() + 0.5f) * 48;
		rVel = GD.Randf() * 2 - 1f;
		ZIndex = 1;
		Hide();
	}

	public void Activate() {
		active = true;
		start = Position;
		Show();
	}

	public override void _Process(double delta) {
		if (!active) {
			return;
		}
		activeTime += (float)delta;
		Position = start + velocity * activeTime + new Vector2(0, 72 * activeTime * activeTime);
		Rotation = rVel * activeTime;
		float a = activeTime / DURATION;
		float s = 1f - a * 0.8f;
		Scale = new Vector2(s, s);
		if (a > 1) {
			QueueFree();
		}
		if (activeTime > START_FADE) {
			float c = Utils.smoothstep(1, 0, (activeTime - START_FADE) / (DURATION - START_FADE));
			SelfModulate = new Color(1, 1, 1, c);
		}
	}
}
