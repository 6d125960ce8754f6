/*
 * A notice that grows from zero scale with a bounce and plays its sound after 0.1 seconds. It
 * fades during the last second of its four-second life, then frees itself.
 */
using Godot;

public partial class NotifPerfecto : Node2D {
	public const float FADE_START = 3f;
	public const float DURATION = 1f + FADE_START;

	public float timer = 0f;
	public bool playedAudio = false;

	public override void _Ready () {
		Scale = new Vector2(0f, 0f);
	}

	public override void _Process (double delta) {
		timer += (float) delta;

		float prog = timer / DURATION;
		if ( prog > 1 ) {
			prog = 1;
			QueueFree();
		}

		// A negative timer keeps the zero scale set in _Ready.
		if ( timer > 0 ) {
			float scale = Utils.easeInBounce(0.2f, 1f, prog * 1.5f, 4f / 1.25f);
			// Squaring the eased value strengthens both the shrink below 1 and the overshoot above
			// it.
			scale *= scale;
			Scale = new Vector2(scale, scale);
		}

		if ( timer > 0.1 && !playedAudio ) {
			playedAudio = true;
			AudioManager.PlayAudio(Sfx.SUSHI_PERFECTO_YES);
		}

		if ( timer > FADE_START ) {
			float alpha = (timer - FADE_START) / (DURATION - FADE_START);
			SelfModulate = new Color(1f, 1f, 1f, 1f - alpha);
		}
	}
}
