/*
 * Each frame moves a timer up while zoom is requested and down otherwise, then rescales this node
 * through Utils.smoothstep of that timer. SetZoom sets the request on the most recently readied
 * instance.
 */
using Godot;

public partial class ZoomManager : Node2D
{
	private bool shouldBeZoomed;
	private float zoomTimer;
	private static ZoomManager instance;
	
	private const float ZOOM_DURATION = 2f;

	public override void _Ready()
	{
		instance = this;
	}
	
	public override void _Process(double delta)
	{
		bool needsUpdate = false;
		// The timer stops only after crossing 1 or 0, so it can overshoot by one frame's delta.
		if (shouldBeZoomed && zoomTimer < 1) {
			zoomTimer += (float)delta;
			needsUpdate = true;
		} else if(!shouldBeZoomed && zoomTimer > 0) {
			zoomTimer -= (float)delta;
			needsUpdate = true;
		}

		if (needsUpdate) {
			float mult = Utils.smoothstep(1, 1+1, zoomTimer);
			Scale = new Vector2(mult, mult);
		}
	}

	public static void SetZoom(bool isZoomed)
	{
		instance.shouldBeZoomed = isZoomed;
	}
}
