/*
 * While world 0 is current, slides a ribbon left from its base position to follow the pointer.
 * Hovering the press area moves it 10 px and holding the button moves it 24 px. Each change of
 * state restarts a 0.8 s eased move from wherever the ribbon currently is. A Pressed event calls
 * the manager's OnReset and runs a 0.5 s out-and-back animation, which suppresses hover handling
 * until it finishes.
 */
using Godot;

public partial class RibbonController : Node
{
	private const float PEEK_DIST = -10f;
	private const float PEAK_DIST = -24f;
	private const float DURATION = 0.8f;
	private const float DURATION_FULL = 0.5f;

	[Export]
	MagicManager magicManager;
	[Export]
	Node2D ribbon;
	[Export]
	TextureButton ribbonPressArea;
	public int desiredState = 0;
	private float timer = DURATION;
	private bool fullAnim = false;
	public Vector2 basePosition;
	public Vector2 startPosition;
	public Vector2 goalPosition;

    public override void _Ready()
    {
		ribbonPressArea.Pressed += () => {
			magicManager.OnReset();

			startPosition = ribbon.Position;
			fullAnim = true;
			timer = 0;
		};
		
		basePosition = ribbon.Position;
		startPosition = basePosition;
		goalPosition = basePosition;
    }

    public override void _Process(double delta)
    {
        if (WorldController.CURRENT_WORLD != 0) return;
		
		if (fullAnim) 
		{
			timer += (float)delta;

			var t = timer / DURATION_FULL;
			// The first quarter (0.125 s) eases out to the peak offset and the rest eases back to
			// base; at t = 0.625 the second phase is (0.625 - 0.25) / 0.75 = 0.5 of the way.
			if (t < 0.25)
			{
				goalPosition = basePosition + new Vector2(PEAK_DIST, 0);

				t = Utils.easeOutBack(0, 1, t * 4);
				ribbon.Position = startPosition + (goalPosition - startPosition) * t;
			}
			else if (t < 1)
			{
				goalPosition = basePosition;
				startPosition = basePosition + new Vector2(PEAK_DIST, 0);

				t = Utils.easeOutBack(0, 1, (t - 0.25f) / 0.75f);
				ribbon.Position = startPosition + (goalPosition - startPosition) * t;
			} 
			else 
			{
				fullAnim = false;

				// Resetting to 0 means a pointer still over the area counts as a change on the
				// next frame, which starts a fresh peek move.
				this.desiredState = 0;
				ribbon.Position = basePosition;
			}
			return;
		}

		var mousePos = GetViewport().GetMousePosition();
		int desiredState = ribbonPressArea.ButtonPressed ? 
			2 : ribbonPressArea.GetRect().HasPoint(mousePos) ? 
			1 : 
			0;

		if (this.desiredState != desiredState) 
		{
			this.desiredState = desiredState;
			
			startPosition = ribbon.Position;
			goalPosition = basePosition + new Vector2(
				this.desiredState == 0 ? 0 : this.desiredState == 1 ? PEEK_DIST : PEAK_DIST, 
				0
			);
			timer = 0;
		}

		if (timer < DURATION) 
		{
			timer += (float)delta;

			var t = timer / DURATION;
			t = Utils.easeOutBack(0, 1, t);
			ribbon.Position = startPosition + (goalPosition - startPosition) * t;
		}
    }
}
