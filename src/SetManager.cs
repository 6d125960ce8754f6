/*
 * Switches the gacha machine among eight visual sets, each an index into the parallel texture
 * arrays, limited by the player's unlocked count. The arrows call ChangeSet with the neighbouring
 * index, which re-skins the machine, capsules and spheres and sets up the odds. The current and
 * unlocked indices are static, so they persist across instances until Clear zeroes them, and each
 * level-up refreshes the limit.
 */
using Godot;

public partial class SetManager : Node, LevelUpListener
{
	// Make sure all the arrays have the same length
	[Export] public Texture2D[] machineBaseTexList;
	[Export] public Texture2D[] machineGlassTexList;
	[Export] public Texture2D[] machineCoverTexList;
	[Export] public Texture2D[] machineSpinnerTexList;
	[Export] public Texture2D[] capsuleTexList;

	[Export] public Sprite2D machineBase;
	[Export] public Sprite2D machineGlass;
	[Export] public Sprite2D machineCover;
	[Export] public Sprite2D machineSpinner;
	[Export] public Node2D capsuleContainer;

	[Export] public Sprite2D combineSphereTop;
	[Export] public Sprite2D combineSphereBot;

	[Export] public BaseButton leftButton;
	[Export] public BaseButton rightButton;

	[Export] public OddsManager oddsManager;

	private const int SET_COUNT = 8;
	/// <summary>
	/// Read from player data, and ChangeSet rejects any index above it.
	/// </summary>
	private static int MAX_UNLOCKED_SET;

	public static int CURRENT_SET;

	public static void Clear()
	{
		MAX_UNLOCKED_SET = 0;
		CURRENT_SET = 0;
	}

	public override void _Ready()
	{
		leftButton.Pressed += () => ChangeSet(CURRENT_SET - 1);
		rightButton.Pressed += () => ChangeSet(CURRENT_SET + 1);

		// Runs before the limit is read, so it relies on the static value left from earlier, which
		// is zero after Clear.
		ChangeSet(0);

		PlayerDataManager.AddListener(this);
		UpdateMaxUnlockedSet();
	}

	public void ChangeSet(int newSet)
	{
		if (RollController.ROLL_IN_PROGRESS)
			return;
		// With the limit at 2 and set 2 shown, ChangeSet(3) is ignored, as is -1 from set 0.
		if (newSet < 0 || newSet >= SET_COUNT || newSet > MAX_UNLOCKED_SET)
			return;

		CURRENT_SET = newSet;

		// Update sprites
		machineBase.Texture = machineBaseTexList[newSet];
		machineGlass.Texture = machineGlassTexList[newSet];
		machineCover.Texture = machineCoverTexList[newSet];
		machineSpinner.Texture = machineSpinnerTexList[newSet];

		// Apply button visibility
		leftButton.Visible = newSet > 0;
		rightButton.Visible = newSet < MAX_UNLOCKED_SET;

		// Update all DecorCapsules
		Godot.Collections.Array<Node> caps = capsuleContainer.GetChildren();
		for (int i = 0; i < caps.Count; i++)
		{
			((DecorCapsule)caps[i]).Texture = capsuleTexList[newSet];
			((DecorCapsule)caps[i]).Reset();
		}

		combineSphereTop.Texture = capsuleTexList[newSet];
		combineSphereBot.Texture = capsuleTexList[newSet];

		oddsManager.SetupOdds(newSet);
	}

	public void OnLevelUp(long[] upgradeLevels)
	{
		UpdateMaxUnlockedSet();
	}

	private void UpdateMaxUnlockedSet()
	{
		MAX_UNLOCKED_SET = (int)PlayerDataManager.GetAttribute(AttributeIndex.GACHA_UNLOCKED_CAPSULE);
		if (MAX_UNLOCKED_SET == 0)
		{
			leftButton.Visible = false;
			rightButton.Visible = false;
		}
		// Also runs in the zero case, so with limit 0 and set 0 the right arrow stays hidden.
		rightButton.Visible = CURRENT_SET < MAX_UNLOCKED_SET;
	}

	public override void _ExitTree()
	{
		PlayerDataManager.RemoveListener(this);
	}
}
