/*
 * Earns well-rested marks over play time once the DartsWellRested upgrade is owned: every 9000
 * update ticks outside the shadow realm adds one mark, up to 40. Marks show as a grid of sprites,
 * and StartShadowRealm returns and consumes them, pausing the count until ShadowRealmEnded.
 */
using Godot;

public partial class WellRestedManager : Node, LoopListener, LevelUpListener
{
	[Export] private Texture2D wellRestedMarkTex;
	[Export] private Control wellRestedMarkContainer;

	// 5 mins
	private int FIVE_MINS = 9000; // 9000 = 5 * 60 * 30

	private int framesSoFar;
	private bool waiting = true;
	private bool activated;

	private Sprite2D[] markSprites = new Sprite2D[40];

	public static WellRestedManager instance;

	public override void _Ready()
	{
		instance = this;

		PlayerDataManager.AddListener(this);
		// Checked at once so an upgrade already owned at load activates counting without a
		// level-up.
		OnLevelUp(PlayerDataManager.GetAllUpgradeLevels());

		for (int i = 0; i < markSprites.Length; i++)
		{
			int col = Mathf.FloorToInt(i / 5f);
			int line = i % 5;
			markSprites[i] = new Sprite2D();
			markSprites[i].Texture = wellRestedMarkTex;
			markSprites[i].Centered = false;
			wellRestedMarkContainer.AddChild(markSprites[i]);
			// Marks fill 8 columns of 5 from the bottom: mark 7 is column 1, row 2, at (7, 16).
			markSprites[i].Position = new Vector2(col * 7, 32 - 8 * line);
			markSprites[i].Visible = false;
		}

		UpdateCoordinatorNode.instance.AddListener(this);
		UpdateMarks();
	}

	public override void _ExitTree()
	{
		PlayerDataManager.RemoveListener(this);
		UpdateCoordinatorNode.instance.RemoveListener(this);
	}

	public void OnUpdate(long frame, float[] input)
	{
		if (!activated || !waiting)
		{
			return;
		}
		
		framesSoFar++;
		// The counter resets even at the cap, so no progress is banked while full.
		if (framesSoFar >= FIVE_MINS)
		{
			if (PlayerDataManager.GetWellRestedMarks() < 40)
			{
				PlayerDataManager.AddWellRestedMark();
				UpdateMarks();
			}
			framesSoFar = 0;
		}
	}

	private void UpdateMarks()
	{
		for (int i = 0; i < markSprites.Length; i++)
		{
			markSprites[i].Visible = i < PlayerDataManager.GetWellRestedMarks();
		}
	}

	public int StartShadowRealm()
	{
		int WRMarks = PlayerDataManager.GetWellRestedMarks();
		PlayerDataManager.ConsumeWellRestedMarks();
		// Partial progress toward the next mark is dropped.
		framesSoFar = 0;
		waiting = false;
		UpdateMarks();
		return WRMarks;
	}

	public void ShadowRealmEnded()
	{
		waiting = true;
	}

	public void OnDraw(long frame, float part) { }

	public void OnLevelUp(long[] upgradeLevels)
	{
		// Activation is one-way; nothing here switches it off again.
		if (!activated && PlayerDataManager.GetUpgradeLevel(UpgradeIndex.DartsWellRested) >= 1)
		{
			activated = true;
		}
	}
}
