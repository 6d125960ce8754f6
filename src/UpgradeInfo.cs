/*
 * Shows the details of one upgrade picked by index and keeps them current as upgrade levels
 * change. _Ready publishes the node through the static instance field and registers it with
 * PlayerDataManager as a level listener, and _ExitTree unregisters it. ConnectToUpgrade fills the
 * parts that depend only on the upgrade (title, level cap, currency icon) and then calls OnLevelUp
 * itself, so the level-dependent parts (description, level, cost, maxed state) appear at once.
 * Later, OnLevelUp redraws only when the connected upgrade's own level has changed.
 */
using Godot;

/* UpgradeInfo
 * Displays shown when the player clicks on an upgrade in the upgrade tab. Also appears in the tutorial sometimes. */

public partial class UpgradeInfo : Control, LevelUpListener {
	static public UpgradeInfo instance;

	// Godot components
	[Export] public MaxLengthLabel title;
	[Export] public Label desc;
	[Export] public Control maxedElement;
	[Export] public Control levelElement;
	[Export] public SpriteNumberControlNode levelValue;

	[Export] public Control divElement;
	[Export] public SpriteNumberControlNode maxLevelValue;

	[Export] public Control costElement;
	[Export] public SpriteNumberControlNode costValue;
	[Export] public TextureRect currencyIcon;

	// Instance variables
	public int connectedUpgradeIndex = -1;
	private UpgradeContainer myUpgradeData;
	private long currentLevel = -1;

	public override void _Ready() {
		instance = this;
		PlayerDataManager.AddListener(this);
	}

	public override void _ExitTree() {
		PlayerDataManager.RemoveListener(this);
	}

	internal void ConnectToUpgrade(int upgradeIndex) {
		connectedUpgradeIndex = upgradeIndex;
		myUpgradeData = UpgradeDatabase.upgradeDatabase[upgradeIndex];

		// Set title
		title.Text = myUpgradeData.GetTitleKey(0);
		title.ForceCheck();

		// Set max level value
		if (myUpgradeData.maxLevel > 0) {
			maxLevelValue.Show();
			divElement.Show();
			maxLevelValue.UpdateValue(myUpgradeData.maxLevel+"");
		} else {
			divElement.Hide();
			maxLevelValue.Hide();
		}

		// Set currency icon
		currencyIcon.Texture = SharedGameResources.instance.currencyIconList[myUpgradeData.currencyType];

		// Without this reset, switching to an upgrade that happens to have the same level as the
		// previous one would hit the equality check in OnLevelUp and keep the old description and
		// cost.
		currentLevel = -1; // Force update
		OnLevelUp(PlayerDataManager.GetAllUpgradeLevels());
	}

	// event handler for LevelUpListener interface
	public void OnLevelUp(long[] upgradeLevels) {
		// Stays -1 until ConnectToUpgrade runs, which also keeps myUpgradeData from being read
		// before it is set.
		if (connectedUpgradeIndex < 0) return;

		long newLevel = upgradeLevels[connectedUpgradeIndex];
		if (newLevel == currentLevel) return;
		currentLevel = newLevel;

		desc.Text = myUpgradeData.GetDescription(currentLevel, upgradeLevels, 0);
		desc.SelfModulate = (currentLevel >= 1)? Utils.DESC_BRIGHT : Utils.DESC_DARK;

		levelValue.UpdateValue(currentLevel+"");
		costValue.UpdateValue(CurrencyManager.GetBigIntForDisplay(myUpgradeData.GetCost(currentLevel)), myUpgradeData.currencyType);

		// An upgrade counts as maxed only when it has a cap and its level has reached it. For
		// example, maxLevel 5 at level 5 hides cost and level and shows the maxed element.
		var isMaxed = myUpgradeData.maxLevel > 0 && !(currentLevel < myUpgradeData.maxLevel);
		costElement.Visible = !isMaxed;
		levelElement.Visible = !isMaxed;
		// Taken from levelElement, so the maxed element is shown exactly when the level is hidden.
		maxedElement.Visible = !levelElement.Visible;
	}
}
