/*
 * Drives one upgrade slot's gem button: it animates level-ups and failed attempts and feeds a
 * shared info panel on hover. A level-up stores the new gem texture, then _Process grows the gem,
 * swaps the texture while it is enlarged, and shrinks it back. A failure wobbles the core pivot
 * instead. Hovering places the ZenithUpgradeInfo singleton beside the button and connects it to
 * this slot's index and locked status. Leaving hides the panel only if it still shows this slot.
 */
using Godot;

public partial class ZenithUpgButton : TextureButton
{
	[Export] public Sprite2D icon;
	[Export] public Sprite2D gemContainer;
	[Export] private Sprite2D gemDisplay;
	[Export] public Node2D corePivot;
	[Export] public Node2D gemPivot;
	private int index;
	private int upgLevel;

	private float WAIT_TIME_REG = 0.16f;
	private float WAIT_TIME_EXTENDED = 0.36f;
	private float waitTime = 0.16f;

	private bool animTypeA = false; //success
	private bool animTypeB = false; //fail
	private float animTimerA = 0f;
	private float animTimerB = 0f;
	private const float successAnimPartDuration = 0.16f;
	private const float failAnimDuration = 0.45f;
	private Texture2D queuedTexture; //Only used by type A, applied after the growth part

	private int lockedStatus;

	internal void SetIndex(int index) => this.index = index;
	internal void SetLockedStatus(int status) => this.lockedStatus = status;
	internal void SetUpgLevel(int upgLevel, Texture2D gemTex)
	{
		this.upgLevel = upgLevel;
		gemDisplay.Texture = gemTex;
	}

	internal void SetUpgLevelFromLevelUp(int upgLevel, Texture2D gemTex)
	{
		this.upgLevel = upgLevel;
		queuedTexture = gemTex;
		// A level-up that arrives during growth or the wait jumps the timer to the end of growth,
		// so the gem stays enlarged. It lengthens the wait to 0.36 s, or to 0.08 s from level 5,
		// rather than restarting the animation.
		if (animTypeA && animTimerA < successAnimPartDuration + waitTime)
		{
			animTimerA = successAnimPartDuration;
			{
				waitTime = WAIT_TIME_EXTENDED;
				if (upgLevel >= 5)
				{
					waitTime = WAIT_TIME_REG / 2f;
				}
			}
		}
		else
		{
			animTypeA = true;
			animTimerA = 0f;
			waitTime = WAIT_TIME_REG;
		}

		gemPivot.ZIndex = 3;
		corePivot.Rotation = 0f;
	}
	internal void LevelUpFail()
	{
		// A wobble already running is not restarted.
		if (animTypeB) { return; }
		animTypeB = true;
		animTimerB = 0f;
	}
	
	public override void _Ready()
	{
		MouseEntered += OnMouseOver;
		MouseExited += OnMouseExit;
	}

	public override void _ExitTree()
	{
		MouseEntered -= OnMouseOver;
		MouseExited -= OnMouseExit;
	}

	public void OnMouseOver()
	{
		var zui = ZenithUpgradeInfo.instance;
		zui.Visible = true;
		zui.Position = Position + GetParent<Control>().Position + new Vector2(-160, 85);
		if (zui.Position.X < 8) { zui.Position = new Vector2(8, zui.Position.Y); }
		if (zui.Position.X > 627) { zui.Position = new Vector2(627, zui.Position.Y); }
		// A panel whose top would fall below y 256 moves up 286, so it shows above the button.
		if (zui.Position.Y > 256) { zui.Position = new Vector2(zui.Position.X, zui.Position.Y - 286); }
		zui.ConnectToUpgrade(index, lockedStatus);
	}
	public void OnMouseExit()
	{
		if (ZenithUpgradeInfo.instance.connectedUpgradeIndex == index)
		{
		ZenithUpgradeInfo.instance.Hide();
		}
	}

	public override void _Process(double delta)
	{
		if (Visible)
		{
			//ANIM1
			if (animTypeA)
			{
				animTimerA += (float)delta;
				//Growth
				if (animTimerA < successAnimPartDuration)
				{
					// Progress runs from 0 to 0.5, so the scale starts at 1.125 and eases up to
					// 1.25.
					float progress = (animTimerA / successAnimPartDuration) * 0.5f; //progress to 0.5
					float scale = 1.25f - 0.5f * (0.5f - progress) * (0.5f - progress); //max delta is 0.25
					gemPivot.Scale = new Vector2(scale, scale);
				}
				//Wait
				else if (animTimerA < successAnimPartDuration + waitTime)
				{
					//Do the actual sprite change
					if (queuedTexture != null)
					{
						gemDisplay.Texture = queuedTexture;
						queuedTexture = null;
					}
				}
				//Shrink
				else
				{
					// Progress resumes at 0.5, which gives scale 1.25, and reaches 1 after another
					// 0.16 s; at 0.75 the scale is 1.0625.
					float progress = 0.5f + (animTimerA - (successAnimPartDuration + waitTime)) / successAnimPartDuration;
					if (progress > 1f)
					{
						progress = 1f;
						animTypeA = false;

						gemPivot.ZIndex = 2;
						//Variables are reset inside SetUpgLevelFromLevelUp
					}
					float scale = 1f + (progress - 1f) * (progress - 1f); //Reversed, so grow happens fast; Max delta is 0.25
					gemPivot.Scale = new Vector2(scale, scale);
				}
			}
			//ANIM2
			if (animTypeB)
			{
				animTimerB += (float)delta;
				float progress = (animTimerB / failAnimDuration);
				if (progress >= 1f)
				{
					progress = 1f;
					animTypeB = false;
				}
				// Three half-turns of sine end at sin(3π), which is 0, so the core comes to rest
				// unrotated once progress is clamped to 1.
				corePivot.Rotation = Mathf.Sin(progress*3.1415927f*3f) * 0.25f; //Animation ends on zero
			}
		}
	}
}
