/*
 * Animates the spinner sprite's scale from mouse hover, button presses and rolls. While pressed or
 * rolling, a timer drives a shrink and then a bounce back. Otherwise the scale eases toward a
 * hover-dependent target.
 */
using Godot;

public partial class GachaSpinnerAnim : Sprite2D
{
	[Export]
	private TextureButton clickArea;
	
	private float targetScale = 1.0f;
	
	private const float SPINNER_SCALE_BIG = 1.4f;
	private const float SPINNER_SCALE_SMALL = 0.8f;
	
	private const float DURATION_SMALL = 0.225f;
	private const float DURATION_SMALL_TO_MED = 0.25f;
	
	private float timer;
	
	public override void _Ready()
	{
		clickArea.MouseEntered += MouseEnter;
		clickArea.MouseExited += MouseExited;
	}

	public override void _Process(double delta)
	{
		float newScale;
		// Press phase: shrink from 1.4 to 0.8 over 0.225 s. Without a roll, the timer is clamped
		// so the spinner stays small while held. During a roll it continues into an ease-out-back
		// toward 1.0 over the next 0.25 s.
		if(clickArea.ButtonPressed || RollController.ROLL_IN_PROGRESS)
		{
			timer += (float)delta;
			if(timer > DURATION_SMALL && !RollController.ROLL_IN_PROGRESS)
			{
				timer = DURATION_SMALL;
			}
			if(timer <= DURATION_SMALL)
			{
				newScale = Utils.smoothstep(SPINNER_SCALE_BIG, SPINNER_SCALE_SMALL, timer/DURATION_SMALL);
			}
			else
			{
				newScale = Utils.easeOutBack(SPINNER_SCALE_SMALL, 1.0f, (timer - DURATION_SMALL)/DURATION_SMALL_TO_MED);
			}
		}
		else
		{
			timer = 0;
			// Moves 10% of the remaining distance each frame: from 1.0 toward 1.4 gives 1.04. It
			// then snaps to the target once within 0.01, so the easing does not run on forever.
			newScale = Scale.X * 0.9f + targetScale * 0.1f;
			if(Mathf.Abs(newScale - targetScale) < 0.01)
			{
				newScale = targetScale;
			}
		}
		Scale = new Vector2(newScale, newScale);
	}
	
	private void MouseEnter()
	{
		targetScale = SPINNER_SCALE_BIG;
	}
	
	private void MouseExited()
	{
		targetScale = 1.0f;
	}
}
