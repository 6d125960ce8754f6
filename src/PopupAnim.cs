/*
 * Pops a node in by growing its scale and alpha with smoothstep, holds it, then fades it out and
 * frees it. It steps through modes 0, 1 and 2, resetting the timer at each change.
 */
using Godot;

public partial class PopupAnim : Node2D
{
	const float introDuration = 0.25f;
	const float waitDuration = 0.36f;
	const float exitDuration = 0.72f;

	float timer;
	int mode;

	public override void _Ready()
	{
		Scale = new(0, 0);
	}

	public override void _Process(double delta)
	{
		timer += (float)delta;

		if (mode == 0) // intro
		{
			float t = timer / introDuration;
			if (t > 1)
			{
				t = 1;
				// Resetting the timer makes the wait phase count from the end of the intro.
				timer = 0;
				mode = 1;
			}

			float v = Utils.smoothstep(0, 1, t);
			Scale = new(v, v);
			Modulate = new(1, 1, 1, v);
		}
		else if (mode == 1) // wait
		{
			if (timer > waitDuration)
			{
				timer = 0;
				mode = 2;
			}
		}
		else // exit
		{
			float t = timer / exitDuration;
			if (t > 1)
			{
				t = 1;
				QueueFree();
			}

			float v = Utils.smoothstep(1, 0, t);

			Modulate = new(1, 1, 1, v);
		}
	}

}
