/*
 * Flashes the sprite once after Activate: alpha falls linearly from 0.75 to 0 over half a second,
 * then the node frees itself.
 */
using Godot;

public partial class ScratchRevealHighlight : Sprite2D
{
	public const float MAX_FLASH_ALPHA = 0.75f;
	public const float DURATION = 0.5f;

	public float timer;
	public bool active;

	public void Activate()
	{
		active = true;
		Show();
	}

	public override void _Ready()
	{
		SelfModulate = new(1, 1, 1, MAX_FLASH_ALPHA);
	}

	public override void _Process(double delta)
	{
		if (!active)
			return;

		timer += (float)delta;

		float v = timer / DURATION;
		if (v > 1)
		{
			// cond. final quan termima de printar
			v = 1;
			QueueFree();
		}

		// At timer 0.25, v is 0.5 and alpha is 0.375.
		float a = (MAX_FLASH_ALPHA - MAX_FLASH_ALPHA * v);
		SelfModulate = new(1, 1, 1, a);
	}
}
