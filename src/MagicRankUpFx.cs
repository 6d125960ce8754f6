/*
 * Plays a one-shot rank-up effect: after Play resets it, it grows and spins in over 0.9 s, holds,
 * fades from 3.2 s to 4.6 s, and frees its node after 5 s.
 */
using Godot;

public partial class MagicRankUpFx : Node2D
{
	private const float DURATION = 0.9f;
	private const float END_START = 3.2f;
	private const float END_DURATION = 1.4f;
	private const float HIDE_START = 5f;
	private bool active = true;
	private float timer = 0f;

	public void Play()
	{
		SelfModulate = Utils.DEFAULT_COLOR;
		Scale = Vector2.Zero;
		active = true;
		timer = 0f;
	}

	public override void _Process(double delta)
	{
		if (!active) return;
		
		timer += (float)delta;
		
		if (timer > HIDE_START) 
		{
			active = false;
			Visible = false;
			QueueFree();
		}
		
		float tEnd = Utils.clamp((timer - END_START) / END_DURATION, 0f, 1f);
		if (tEnd > 0) 
		{
			if (tEnd >= 1f) tEnd = 1f;
			// The cubic curve keeps the effect nearly opaque early in the fade: at timer 3.9, tEnd
			// is 0.5 and alpha is 0.875.
			SelfModulate = Colors.White with { A = 1f - (tEnd * tEnd * tEnd) };

			return;
		}

		float t = timer / DURATION;
		if (t > 1) t = 1;

		Rotation = Utils.easeOutBack(0.78539816339745f, 0f, t * 1.25f - 0.25f);

		float s = Mathf.Max(0f, Utils.easeOutBack(-1f, 1f, t));
		// Squaring exaggerates any overshoot above 1, so 1.1 becomes 1.21.
		if (s > 1) s = s * s;
		Scale = new Vector2(s, s);
	}
}
