/*
 * Animates twelve sprites and a label as a loading spinner. _Ready lays the sprites out
 * transparent in a four-by-three grid under center. After StartSpinner, _Process blends them onto
 * a turning circle and swaps the label text on a random interval with fades. StopSpinner records
 * the current pose, then _Process widens the circle and fades the node out before hiding it.
 */
using Godot;
using System;

public partial class LoadingScreen : Node2D
{
	[Export]
	public float size = 25f;
	[Export]
	public Texture2D elementTex;
	[Export]
	public Node2D center;
	[Export]
	public Label textDisplay;
	float currentTextDuration = TEXT_DISPLAY_MIN_DURATION;
	const int COUNT = 12;
	const float TEXT_DISPLAY_MIN_DURATION = 2.7f;
	const float TEXT_DISPLAY_ADD_DURATION = 2.0f;
	const float TEXT_DISPLAY_DELAY = 0.25f;
	float textDisplayTimer = TEXT_DISPLAY_MIN_DURATION + TEXT_DISPLAY_DELAY;

	Sprite2D[] elements = new Sprite2D[COUNT];
	Vector2[] startPos = new Vector2[COUNT];
	Color[] startColor = new Color[COUNT];
	Color[] goalColor = new Color[COUNT];

	/// <summary>
	/// Rewound by StartSpinner; while it stays negative, StopSpinner hides at once.
	/// </summary>
	float regTimer = -2.525f;
	float endTime = -1;

	bool startSpinner = false;

	public override void _Ready()
	{
		// Making Element Sprites
		for (int i = 0; i < COUNT; i++)
		{
			elements[i] = new Sprite2D();
			elements[i].Texture = elementTex;
			elements[i].ZIndex = i;
			// Element 8 drops to z 0, below all but element 0.
			if (i == COUNT - 4)
			{
				elements[i].ZIndex = 0;
			}

			center.AddChild(elements[i]);
		}

		// Assigning Initial Attributes
		for (int i = 0; i < COUNT; i++)
		{
			// j is the column, z the row and h mirrors the middle row: i=5 gives j=1, z=1, h=-1,
			// so the start is (12.5, -12.5) with size 25.
			float j = i % 4;
			float z = Mathf.Floor(i / 4);
			float h = z % 2 == 0 ? 1 : -1;

			startColor[i] = new Color(0,0,0,0);
			goalColor[i] = Utils.DESC_DARK.Lerp(Utils.DESC_BRIGHT, i / (float)COUNT);
			// Alpha rises with index, e.g. i=11 gives 0.917+0.25, clamped to 1.
			goalColor[i].A = Utils.clamp(i / (float)COUNT + TEXT_DISPLAY_DELAY, 0f, 1f);
			startPos[i] = new Vector2(
				(j - 1.5f) * size * 1f * h,
				(z - 1.5f) * size * 1f
			);
			elements[i].Position = startPos[i];
			elements[i].SelfModulate = startColor[i];
		}
		
		// Setting Dispaly Text
		textDisplay.Text = "LOADING_Text" + Utils.RandomInt(16);
		textDisplay.SelfModulate = new Color(1,1,1,0);
    }

    public void StartSpinner()
	{
		if (startSpinner) return;
		regTimer = -TEXT_DISPLAY_DELAY * 1f;
		startSpinner = true;
	}
	// Start Ending Spinning
	public void StopSpinner()
	{
		// Stopping at regTimer 1.0 gives endTime 1.16, which is where the ending fade starts
		// counting from.
		endTime = regTimer + 0.16f;

		// A negative regTimer means the spinner never started or was still in its opening delay.
		if (endTime < 0.16f) // Check if loading has ended already
		{
			startSpinner = false;
			Hide();
			return;
		}
		
		// Save current postion into startPos
		for (int i = 0; i < COUNT; i++)
		{
			// The ending lerps from this snapshot, not from the grid, so the sprites don't jump.
			startPos[i] = elements[i].Position;
			goalColor[i] = elements[i].SelfModulate;
		}
    }
	
	public override void _Process(double delta)
	{
		// Only run if spinner is active
		if (!startSpinner) return;
		
		// Updating Timers
		regTimer += (float)delta;
		textDisplayTimer -= (float)delta;

		// Update String
		if (textDisplayTimer <= 0)
		{
			// update string
			textDisplay.Text = "LOADING_Text" + Utils.RandomInt(16);

			// update next time interval
			currentTextDuration = TEXT_DISPLAY_MIN_DURATION + TEXT_DISPLAY_ADD_DURATION * GD.Randf();
			textDisplayTimer = currentTextDuration + TEXT_DISPLAY_DELAY;
		}

		// Update Modulate
		if (textDisplayTimer > currentTextDuration * 0.6f)
		{
			textDisplay.SelfModulate = new Color(1,1,1, Utils.smoothstep(1f, 0f, (textDisplayTimer - currentTextDuration * 0.6f) / (currentTextDuration * 0.4f)));
		}
		else if (textDisplayTimer < currentTextDuration * 0.4f)
		{
            textDisplay.SelfModulate = new Color(1, 1, 1, Utils.smoothstep(0f, 1f, textDisplayTimer / (currentTextDuration * 0.4f)));
        }
        
		// Check if loading Screen has started ending yet
		if (endTime > 0)
		{
			// The fade argument grows 1.75 per second past endTime.
			float t1 = Utils.smoothstep(1,0, (regTimer - endTime) * 1.75f);

			// End Ending Animation if done
			if (t1 <= 0)
			{
				startSpinner = false;
				Hide();
			}


			Color modulateColor = new Color(1,1,1,t1);
			for (int i = 0; i < COUNT; i++)
			{
				// Scale grows with index, from 0.02 to about 0.0406 at i=11.
				float size = 0.02f + (0.0225f * i) / COUNT;
				elements[i].Scale = new Vector2(size, size);
				// Position
				float hMul = i * 3.14f / 7f + 2f * regTimer;
				// As t1 falls, sprites move out to a 2.5×size radius.
				float x = Utils.lerp(Mathf.Cos(hMul) * this.size * 2.5f, startPos[i].X, t1);
				float y = Utils.lerp(Mathf.Sin(hMul) * this.size * 2.5f, startPos[i].Y, t1);
				elements[i].Position = new Vector2(x, y);
				// Color
				elements[i].SelfModulate = modulateColor.Lerp(goalColor[i], t1);
			}
			

			this.Modulate = new Color(1,1,1,t1);
			// Skips the regular animation while ending.
			return;
		}

		// regluar spinning animation
		float t2 = Utils.smoothstep(0f, 1f, regTimer * 0.75f);
		for (int i = 0; i < COUNT; i++)
		{
			float size = 0.02f + (0.0225f * i) / COUNT;
			elements[i].Scale = new Vector2(size, size);
			// Position
			float hMul = i * 3.14f / 7f + 2f * regTimer;
			float x = Utils.lerp(startPos[i].X, Mathf.Cos(hMul) * this.size, t2);
			float y = Utils.lerp(startPos[i].Y, Mathf.Sin(hMul) * this.size, t2);
			elements[i].Position = new Vector2(x, y);
			// Color
			elements[i].SelfModulate = startColor[i].Lerp(goalColor[i], t2);
		}
	}
}
