/*
 * Spawns a heart that flies out from a random offset around a start point along a gravity arc. It
 * stops falling at endY, fades out during its second half, and frees itself after TOTAL_DURATION
 * seconds.
 */
using Godot;

public partial class HelperHeart : Node2D {
	public const float GRAVITY = 28;
	public const float START_FADE = 1.2f;
	public const float TOTAL_DURATION = 2.4f;

	public Vector2 startPosition;
	Vector2 velocity;
	public float endY;
	public float timer;

	public void Setup(Vector2 startPosition, float endY) {
		// X lies in [-42, 42] and Y in [-52.5, -10.5], so the heart always starts moving upward,
		// since Godot's Y axis points down.
		this.velocity = 42 * new Vector2(2 * GD.Randf() - 1, -0.25f - GD.Randf());
		// Shifts the spawn point 18 to 36 pixels along the launch direction.
		startPosition += 18 * (GD.Randf() + 1) * velocity.Normalized();

		this.startPosition = startPosition;
		this.Position = startPosition;
		this.endY = endY;
	}

	public override void _Process(double delta) {
		timer += (float)delta;

		Position = startPosition + velocity * timer + Vector2.Down * GRAVITY * timer * timer;

		if (Position.Y > endY)
			Position = new Vector2(Position.X, endY);

		if (timer >= TOTAL_DURATION) {
			QueueFree();
			return;
		}

		if (timer > START_FADE)
			Modulate = new Color(1, 1, 1, (TOTAL_DURATION - timer) / START_FADE);
	}

}
