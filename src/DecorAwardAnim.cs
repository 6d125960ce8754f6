/*
 * Bobs a sprite up and down 9 units with a random phase and adds a bouncing rotation wobble from
 * time to time. wobbleTimer counts toward each wobble and then restarts at a random point.
 */
using Godot;

public partial class DecorAwardAnim : Sprite2D {

	Vector2 startPosition;

	float timer = 0;

	float randomOffset;

	const float wobbleInterval = 2f;
	const float wobbleDuration = 1.25f;
	const float wobbleAmp = 1.6f;
	float wobbleTimer = 0;

	public override void _Ready(){
		startPosition = Position;
		randomOffset = GD.Randf();
	}

	public void Reset(){
		// A start in [-1,0) puts off the next wobble by 2 to 3 seconds.
		wobbleTimer = GD.Randf()-1;
	}

	public override void _Process(double delta){
		timer += (float)delta;
		wobbleTimer += (float)delta;
		Position = startPosition + new Vector2(0, 9*Mathf.Sin(timer*1.25f+randomOffset));

		if(wobbleTimer > wobbleInterval){
			float tt = (wobbleTimer-wobbleInterval)/wobbleDuration;
			// The tt*2 clamp ramps the amplitude in over the first half of the wobble.
			Rotation = wobbleAmp *
				Utils.clamp(tt*2, 0, 1)*
				Utils.easeInBounce((float)Mathf.Pi/4, 0, tt, 2.8f);
		}
		if(wobbleTimer > wobbleInterval+wobbleDuration){
			// A restart in [0,1) makes the next wobble begin 1 to 2 seconds later.
			wobbleTimer = GD.Randf();
		}

	}
}
