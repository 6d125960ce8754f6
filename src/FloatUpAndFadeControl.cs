/*
 * Moves a control by moveDist and fades it in and out once per Start call. It stays hidden and
 * idle until then, because timer begins equal to duration.
 */
using Godot;

public partial class FloatUpAndFadeControl : Control {

	float timer = 1;

	float duration = 1;
	[Export]
	float moveDist = -50;

	public bool freeOnEnd = false;
	Vector2 startPosition;
	Vector2 targetPosition;

	public override void _Ready(){
		Init();
	}

	bool init = false;
	/// <summary>
	/// Guarded so the resting position is captured only once. Call this before Start when _Ready
	/// has not run, since Start jumps back to startPosition.
	/// </summary>
	public void Init(){
		if(init){
			return;
		}
		init = true;
		Visible = false;
		startPosition = Position;
		targetPosition = Position+new Vector2(0, moveDist);
	}
	public override void _Process(double delta){
		if(timer < duration){
			timer += (float)delta;
			float progress = timer/duration;
			if(progress > 1){
				progress = 1;
				Hide();
				if(freeOnEnd){
					QueueFree();
				}
			}

			float sinceProgress = Utils.clamp(progress, 0, 1);

			Position = (startPosition + (targetPosition-startPosition)*sinceProgress);
			float alpha = Mathf.Min(1, sinceProgress*5+0.1f);
			// Alpha jumps in quickly and fades out quadratically. At progress 0.5 it is
			// min(1,2.6)-0.25=0.75, and at 1 it is 0.
			Modulate = new Color(1, 1, 1, Mathf.Max(0, alpha-(sinceProgress*sinceProgress)));
		}
	}

	/// <summary>
	/// A nonzero initialTimer starts the animation partway through.
	/// </summary>
	public void Start(float initialTimer, float duration){
		Visible = true;
		timer = initialTimer;
		this.duration = duration;
		Position = startPosition;
		Modulate = new Color(1,1,1,0);
	}

}
