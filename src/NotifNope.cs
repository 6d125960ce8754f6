/*
 * A floating notice that rises 50 units over 1.6 seconds and plays its sound after 0.1 seconds. It
 * fades over the last 0.85 seconds, then frees itself.
 */
using Godot;

public partial class NotifNope : Node2D {
	public const float FADE_START = 0.75f;
	public const float DURATION = 0.85f + FADE_START;

	public float timer = 0f;
	public bool setup = false;
	public Vector2 startPos;
	public Vector2 targetPos;
	private bool playedAudio = false;

	public override void _Process (double delta) {
		// The start point is captured on the first frame, so a position set after creation is the
		// one used.
		if ( !setup ) {
			setup = true;
			startPos = Position;
			targetPos = Position + Vector2.Up * 50.0f;
			Visible = false;
		}

		timer += (float) delta;

		float prog = timer / DURATION;
		if ( prog > 1 ) {
			prog = 1;
			QueueFree();
		}

		// A negative starting timer keeps the notice hidden until it reaches zero.
		if ( !Visible && timer >= 0 ) {
			Show();
		}

		if ( timer > 0.1 && !playedAudio ) {
			playedAudio = true;
			AudioManager.PlayAudio(Sfx.SUSHI_PERFECTO_NO);
		}

		Position = startPos + (targetPos - startPos) * prog;

		if ( timer > FADE_START ) {
			// Alpha runs 0 to 1 across the fade, for example 0.5 at timer 1.175.
			float alpha = (timer - FADE_START) / (DURATION - FADE_START);
			SelfModulate = new Color(1f, 1f, 1f, 1f - alpha);
		}
	}
}
