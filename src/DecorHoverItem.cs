using Godot;

public partial class DecorHoverItem : Sprite2D
{
	/// <summary>
	/// Phase offset in radians, so decorations sharing a scene bob out of step.
	/// </summary>
	[Export]
	private float randomOffset;
	private Vector2 startPosition;
	private float timer;

	// Called when the node enters the scene tree for the first time.
	public override void _Ready()
	{
		startPosition = Position;
	}

	// Called every frame. 'delta' is the elapsed time since the previous frame.
	public override void _Process(double delta)
	{
		timer += (float)delta;
		// Adding 5 keeps the bob between the start position and 10 pixels below it.
		Position = startPosition + new Vector2(0,(5 * Mathf.Sin(timer * 1.25f + randomOffset)) + 5);
	}
}
