using Godot;

/** 
 * This is the "level up" animation when the player complete a scratch ticket.
**/
public partial class ScratchLevelUpFx: Sprite2D {
	private const float DURATION = 2.4f;
	private Vector2 startPosition;
	private Vector2 targetPosition;
	private float animTimer;

	public void Setup(Vector2 position, Texture2D levelUpFxTex, float delay) {
		// A negative delay keeps the animation idle, still invisible, until the timer climbs past
		// zero.
		this.animTimer = delay;
		Texture = levelUpFxTex;
		Position = position + new Vector2(25, -2);
		startPosition = Position;
		targetPosition = startPosition + new Vector2(100, 0);
		SelfModulate = new Color(1, 1, 1, 0);
	}

	public override void _Process(double delta) {
		animTimer += (float)delta;

		// 0 - 1
		float animT = animTimer / DURATION;
		// It starts off fading in,
		// and then fades out after a certain amount of time
		if (animT > 1) {
			animT = 1;
			// QueueFree frees at frame end, so this last frame still draws at full slide and zero
			// alpha.
			QueueFree();
		}

		// Quadratic out function
		float x = 1 - animT;
		// Quadratic ease out: at animT 0.5, easeT is 0.75, so 75 of the 100 pixels are covered.
		float easeT = 1 - x * x;
		Position = startPosition + (targetPosition - startPosition) * easeT;
		
		// Fade in, then fade out rapidly 
		if (animT < 0.5f) {
			SelfModulate = new Color(1, 1, 1, Utils.smoothstep(0, 1, animT * 2));
		} else if (animT > 0.6f) {
			// Fades over 0.6 to 1.0; at 0.8 the input is 0.5, at 1.0 it reaches 0.
			SelfModulate = new Color(1, 1, 1, Utils.smoothstep(0, 1, 1 - (animT - 0.6f) * 2.5f));
		}
	}
}
