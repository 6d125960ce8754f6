/*
 * Animates a sprite that rises from a point midway between its current and rest positions to a
 * raised start point, then falls back to rest while turning toward a new angle. _Ready places it
 * at rest, and Reset replays the motion.
 */
using Godot;

public partial class DecorCapsule : Sprite2D
{
	[Export]
	private float specificRotation;
	
	private Vector2 startPosition;
	private Vector2 targetPosition;
	private Vector2 initialPosition;

	private float timer = 0f;
	private float duration = 1f;
	private float rotationTarget = 0f;
	private float prevRotation = 0f;

	private bool ready = false;

	// Called when the node enters the scene tree for the first time.
	public override void _Ready()
	{
		Rotation = specificRotation != 0f ? specificRotation : (GD.Randf() - 0.5f) * 0.75f * float.Pi;
		rotationTarget = Rotation; 

		// Duration falls between 0.5 and 0.86.
		duration = GD.Randf() * 0.36f + 0.5f;
		startPosition = Position - new Vector2(0f, GD.Randf() * 30f + duration * 12f);
		
		targetPosition = Position;
		// Starting the timer at duration makes the first frame show the sprite at rest.
		timer = duration;
		ready = true;
	}

	public void Reset()
	{
		if (!ready) return;
		// Reset leaves target and start positions unchanged.
		initialPosition = (Position + targetPosition)/2f;
		prevRotation = Rotation;
		rotationTarget = specificRotation != 0f ? specificRotation : (GD.Randf() - 0.5f) * float.Pi;
		timer = 0f;
	}



	// Called every frame. 'delta' is the elapsed time since the previous frame.
	public override void _Process(double delta)
	{
		// At 0.8 speed, the run lasts duration / 0.8 seconds.
		timer += (float)delta * 0.8f;

		var t = timer / duration;
		if (t > 1) t = 1;

		// For the first 36% of the run, t is reversed, so the cubic moves the sprite from
		// initialPosition up to startPosition.
		if (t < 0.36)
		{
			t = (0.36f - t) / 0.36f;
			Position = startPosition + ((initialPosition - startPosition) * (t * t * t));
			Rotation = Utils.smoothstep((prevRotation + rotationTarget)/3f, prevRotation, t);

		} else
		{
			// Here t runs 0 to 1, giving a quadratic fall from startPosition to targetPosition.
			t = (t - 0.36f) / 0.64f;
			Position = startPosition + ((targetPosition - startPosition) * (t * t));
			
			Rotation = Utils.smoothstep((prevRotation + rotationTarget)/3f, rotationTarget, (t - 0.75f) * 2);
			
		}
	}
}
