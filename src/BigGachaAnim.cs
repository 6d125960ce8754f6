/*
 * Plays a one-shot popup for a gacha currency gain. Play resets the state and picks the regular or
 * secret textures, and _Process then drives the timeline from a shared timer. The text rises
 * steadily and fades in over the first quarter second. The particle emitters restart once near the
 * start, the text fades out from 1.6 seconds, and the node frees itself after 6 seconds.
 */
using Godot;
using BigInteger = System.Numerics.BigInteger;

public partial class BigGachaAnim : Node2D {

	const float DURATION = 0.25f;
	const float END_START = 1.6f;
	const float END_DURATION = 1.2f;
	const float HIDE_START = 6;

	/// <summary>
	/// Index 4 is read for the plus sign, so each texture array needs at least five entries and one
	/// entry per particle emitter.
	/// </summary>
	[Export]
	Texture2D[] regularTexArray;
	[Export]
	Texture2D[] secretTexArray;
	[Export]
	GpuParticles2D[] particleEmitters;

	[Export]
	Node2D textPivot;

	[Export]
	TextureRect plusDisplay;
	[Export]
	SpriteNumberControlNode textValue;
	[Export]
	TextureRect currencyDisplay;

	float timer = 0;

	/// <summary>
	/// Makes sure the emitters restart only once per Play.
	/// </summary>
	bool particlesReady = true;
	bool active = false;

	Vector2 intialShadowScale;

	public override void _Ready(){
		textPivot.Modulate = new Color(1,1,1,0);
	}

	public void Play(BigInteger gachaGain, bool isSecretGain){
		textPivot.Modulate = new Color(1,1,1,0);
		active = true;
		timer = 0;
		Visible = true;
		particlesReady = true;

		textValue.UpdateValue(CurrencyManager.GetBigIntForDisplay(gachaGain), isSecretGain?14:4);

		for(int i = 0; i<particleEmitters.Length; i++){
			particleEmitters[i].Texture = (isSecretGain?secretTexArray:regularTexArray)[i];
		}

		plusDisplay.Texture =  (isSecretGain?secretTexArray:regularTexArray)[4];

		currencyDisplay.Texture =  (isSecretGain?SharedGameResources.instance.secretCurrencyIconList:SharedGameResources.instance.currencyIconList)[4];
	}
	public override void _Process(double delta){
		if(!active){
			return;
		}
		timer += (float)delta;

		if(timer > HIDE_START){
			active = false;
			Visible = false;
			QueueFree();
		}

		// Fade-out progress from 0 to 1. For example, at timer 2.2 it is (2.2-1.6)/1.2=0.5, which
		// gives alpha 1-0.125=0.875.
		float timeSinceEndStart = Utils.clamp((timer-END_START)/END_DURATION, 0, 1);
		textPivot.Position = new Vector2(0, -timer*7);
		if(timeSinceEndStart > 0){
			textPivot.Modulate = new Color(1,1,1,1-(timeSinceEndStart*timeSinceEndStart*timeSinceEndStart));
		}else{
			float interpt = timer/DURATION;
			// The check compares interpt with DURATION, so the emitters fire once timer passes
			// 0.0625s.
			if(interpt > DURATION && particlesReady){
				foreach(var emitter in particleEmitters){
					emitter.Restart();
				}
				particlesReady = false;
			}

			if(interpt > 1){
				interpt = 1;
			}
			textPivot.Modulate = new Color(1,1,1,interpt);
		}
	}
}
