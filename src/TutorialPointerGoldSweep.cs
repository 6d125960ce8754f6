/*
 * Sweeps a pointer and its label beside the first gold on the ground once any appears, then frees
 * both and marks the gold-pickup tutorial done when currency 0 rises above zero.
 */
using Godot;

[ScriptPath("res://src/TutorialPointerGoldSweep.cs")]
public partial class TutorialPointerGoldSweep : AnimatedSprite2D
{
	private TutorialCounter tutorialCounter = TutorialCounter.TUTORIAL_GOLD_PICKUP;

	[Export]
	private GoldRestingPoolNode goldRestingPoolNode;
	[Export]
	private Label additionalText;

	float moveTimer = 0.5f;
	Vector2 startPosition = new Vector2(0,0);

	public override void _Ready()
	{
		Visible = false;
		additionalText.Visible = false;
		if (PlayerDataManager.GetTutCounter(tutorialCounter) > 0) {
			PrepDelete();
		}
	}

	public override void _Process(double delta)
	{
		if (!Visible) {
			if (goldRestingPoolNode.HasGoldOnGround()) {
				Visible = true;
				additionalText.Visible = true;
				startPosition = goldRestingPoolNode.GetFirstGoldPosition() + new Vector2(-40,-2);
			}
			else {
				return;
			}
		}

		moveTimer+=(float)delta;
		// The cosine swings the pointer up to 15 pixels to either side; with moveTimer starting at
		// 0.5, the first offset is about -12.2 pixels.
		Position = startPosition + new Vector2((float)Mathf.Cos(moveTimer*1.25f)*-15, 0);

		if (PlayerDataManager.GetCurrency(0)>0) {
			PlayerDataManager.UpdateTutCounter(tutorialCounter, 1);
			PrepDelete();
		}
	}

	void PrepDelete() {
		QueueFree();
		additionalText.QueueFree();
	}
}
