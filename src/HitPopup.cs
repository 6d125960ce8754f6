/*
 * Draws a rectangular frame of corner and edge sprites around a ticket-sized area, then fades it
 * in and out once and frees itself. Start makes it transparent and resets the timer, and _Process
 * sets alpha through Utils.Modulate.
 */
using Godot;

public partial class HitPopup : Node2D
{
	[Export]
	private Sprite2D[] corners;

	[Export]
	private Sprite2D[] edges;

	float timer;

	internal void SetSize(Vector2I ticketSize)
	{
		corners[1].Position = new(ticketSize.X, 0);
		corners[2].Position = new(ticketSize.X, ticketSize.Y);
		corners[3].Position = new(0, ticketSize.Y);

		// Edges are scaled to the size minus 56, which leaves 28 at each end for the corner
		// sprites.
		edges[0].Scale = new(ticketSize.X - 56, 1);
		edges[2].Scale = new(ticketSize.X - 56, 1);

		edges[1].Scale = new(ticketSize.Y - 56, 1);
		edges[3].Scale = new(ticketSize.Y - 56, 1);

		edges[1].Position = new(ticketSize.X, 28);
		edges[2].Position = new(ticketSize.X - 28, ticketSize.Y);
		edges[3].Position = new(0, ticketSize.Y - 28);
	}

	internal void Start()
	{
		Modulate = new(1, 1, 1, 0);

		timer = 0;
	}

	const float DURATION_FADE_IN = 0.2f;
	const float DURATION_FADE_OUT = 0.7f;

	public override void _Process(double delta)
	{
		timer += (float)delta;

		if (timer < DURATION_FADE_IN)
		{
			float v = timer / DURATION_FADE_IN;
			Utils.Modulate(this, v * v);
		}
		else if (timer < 0.9f)
		{
			float v = (timer - DURATION_FADE_IN) / DURATION_FADE_OUT;
			Utils.Modulate(this, 1 - v * v);
		}
		else
		{
			Utils.Modulate(this, 0);
			QueueFree();
		}
	}
}
