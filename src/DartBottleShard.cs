/*
 * Moves one bottle shard each frame. Its horizontal speed halves every 1/1.2 seconds and gravity
 * adds 300 pixels per second downward. It spins at a random rate and frees itself after 20
 * seconds.
 */
using Godot;

public partial class DartBottleShard : Polygon2D
{
	Vector2 velocity;
	float startVelX;
	float rotation;
	float time = 0;
	double life = 20;

	public void SetVelocity(Vector2 vel)
	{
		velocity = vel;
		startVelX = vel.X;
		rotation = GD.Randf();
		Position += velocity * 0.05f;
	}
	

	public override void _Process(double delta)
	{
		time += (float)delta;
		velocity = new Vector2(startVelX * Mathf.Pow(2,-1.2f * time), velocity.Y);
		velocity += Vector2.Down * 300 * (float)delta;
		Position += velocity * (float)delta;
		Rotate(rotation * (float)delta);
		life -= delta;
		if(life<= 0)
		{QueueFree();}
	}
}
