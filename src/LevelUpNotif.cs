/*
 * Sprite that rises 24 pixels and fades out over 1.2 seconds, then frees itself.
 */
using Godot;

public partial class LevelUpNotif : Sprite2D
{
	const float DURATION = 1.2f;
	float timer = 0;
	public Vector2 startPosition;

    public override void _Process(double delta)
    {
		timer += (float)delta;
		float progress = timer / DURATION;
		if(progress > 1)
		{
			progress = 1;
			QueueFree();
		}

		if(progress > 0.1)
		{
			// Rising starts at 10% progress; at progress 0.55 the offset is 24 × 0.45 / 0.9 = 12
			// pixels up.
			Position = startPosition + 24 * Vector2.Up * (progress - 0.1f) / 0.9f;
		}
		if(progress > 0.5)
		{
			SelfModulate = new Color(1f, 1f, 1f, 1 - (progress - 0.5f) * 2);
        }
    }
}
