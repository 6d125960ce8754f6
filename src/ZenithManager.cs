/*
 * Runs the zenith panel, which exists only when the new-game-plus level is above zero. _Ready sets
 * up each upgrade button with its icon, lock tier and gem texture, and wires button presses to
 * PlayerDataManager purchase, upgrade and reset calls. It then registers with the update
 * coordinator and the world controller. While the panel is visible, each frame refreshes the reset
 * label tint and whether gems can be bought. Fixed update ticks count down the reset cooldown. A
 * static instance lets TryToClose hide the panel on any world change.
 */
using Godot;
using System.Numerics;


public partial class ZenithManager : Node2D, WorldChangeListener, LoopListener {
	[Export] private SpriteNumberControlNode gemCountDisplay;
	[Export] private SpriteNumberControlNode costDisplay;
	[Export] private TextureButton purchaseGemButton;
	[Export] private TextureButton resetButton;
	[Export] private Label resetButtonLabel;
	[Export] private Label resetCooldownLabel;
	[Export] private ZenithUpgButton[] upgButtonArray;
	[Export] private Texture2D[] upgIcons;
	[Export] private Texture2D[] upgLocks;
	[Export] private Texture2D[] gemTex;
	[Export] private MagicManager magicManager;

	BigInteger currentCost;
	static ZenithManager instance;

	int framesForCooldown;

	bool zenithMaxed;

	public override void _Ready() {
		Visible = false;
		// The static reference is cleared first and only set at the end of setup, so if the node
		// frees itself below, TryToClose finds nothing to hide.
		instance = null;

		// disable steps from the start
		// if the NG+ level is 0, don't let this be used at all
		var playerNgPlus = PlayerDataManager.GetNewGamePlus();
		if (playerNgPlus <= 0) {
			QueueFree();
			return;
		}
		// lastly, try to update our upg buttons
		for (var i = 0; i < upgButtonArray.Length; ++i) {
			upgButtonArray[i].SetIndex(i);
			// check for the magic Cog lock first
			if (i >= 30 && playerNgPlus < 3) {
				upgButtonArray[i].icon.Texture = upgLocks[1];
				upgButtonArray[i].gemContainer.Hide();
				upgButtonArray[i].Disabled = true;
				upgButtonArray[i].SetLockedStatus(2);
			} else if (i >= 20 && playerNgPlus < 2) {
				upgButtonArray[i].icon.Texture = upgLocks[0];
				upgButtonArray[i].gemContainer.Hide();
				upgButtonArray[i].Disabled = true;
				upgButtonArray[i].SetLockedStatus(1);
			} else {
				upgButtonArray[i].icon.Texture = upgIcons[i];
				var upgLevel = PlayerDataManager.GetZenithUpgradeLevel(i);
				// The gem texture index is clamped, so levels past the end of gemTex reuse the
				// last texture. With 4 textures and level 6, index 3 is used.
				upgButtonArray[i].SetUpgLevel(upgLevel, gemTex[Utils.clampI(upgLevel, 0, gemTex.Length - 1)]);
				int indexToUse = i; // dumb bug I ran into with closures, local needed to lock right value in
				upgButtonArray[i].Pressed += () => UpgradeButtonPress(indexToUse);
			}
		}


		UpdateGemCost();
		OnGemCountChange();

		purchaseGemButton.Pressed += AttemptPurchaseGems;
		resetButton.Pressed += DoReset;

		instance = this;
		UpdateCoordinatorNode.instance.AddListener(this);
		WorldController.AddWorldListener(this);


		// lastly lastly, check if we need to disable the reset button
		if (PlayerDataManager.GetZenithCooldown() <= 0) {
			resetButton.Disabled = false;
			resetCooldownLabel.Hide();
		} else {
			resetButton.Disabled = true;
			resetButtonLabel.SelfModulate = Utils.INACTIVE_GREY_COLOR;
			resetCooldownLabel.Show();
		}
	}

	public override void _ExitTree() {
		UpdateCoordinatorNode.instance.RemoveListener(this);
		WorldController.ClearWorldListener(this);
	}

	public override void _Process(double delta) {
		if (!Visible) {
			return;
		}

		if (!resetButton.Disabled) {
			resetButtonLabel.SelfModulate = resetButton.IsHovered() ? Utils.DEFAULT_COLOR : Utils.LIGHT_INACTIVE_COLOR;
		}

		// Currency slot 0 is compared with the cached cost, which only changes when UpdateGemCost
		// runs after a successful purchase.
		purchaseGemButton.Disabled = zenithMaxed || PlayerDataManager.GetCurrency(0) < currentCost;
	}

	public void OnUpdate(long frame, float[] input) {
		// tick down the cooldown each second
		if (PlayerDataManager.GetZenithCooldown() > 0) {
			++framesForCooldown;
			// The cooldown drops by one every 30 update ticks, and the label and reset button are
			// refreshed at that moment.
			if (framesForCooldown >= 30) {
				framesForCooldown = 0;
				PlayerDataManager.ZenithCooldownMinusOne();
				var newVal = PlayerDataManager.GetZenithCooldown();
				this.resetCooldownLabel.Text = newVal + "";
				if (newVal <= 0) {
					resetButton.Disabled = false;
					resetCooldownLabel.Hide();
				}
			}
		}
	}

	void AttemptPurchaseGems() {
		if (PlayerDataManager.AttemptBuyZenithGem()) {
			UpdateGemCost();
			OnGemCountChange();
		}
	}

	void UpgradeButtonPress(int buttonIndex) {
		if (PlayerDataManager.AttemptZenithUpgrade(buttonIndex)) {
			var level = PlayerDataManager.GetZenithUpgradeLevel(buttonIndex);
			upgButtonArray[buttonIndex].SetUpgLevelFromLevelUp(level, gemTex[Utils.clampI(level, 0, gemTex.Length - 1)]);
			OnGemCountChange();
			ZenithUpgradeInfo.instance.OnLevelUp();
		} else {
			upgButtonArray[buttonIndex].LevelUpFail();
		}
	}

	void UpdateGemCost() {
		currentCost = PlayerDataManager.GetZenithGemCost();
		// The cost is cached here so _Process can compare against it every frame without asking
		// PlayerDataManager again.
		costDisplay.UpdateValue(CurrencyManager.GetBigIntForDisplay(currentCost));
	}

	void OnGemCountChange() {
		var gems = PlayerDataManager.GetZenithGemCount();

		gemCountDisplay.UpdateValue(CurrencyManager.GetBigIntForDisplay(gems) + "i");
		if (PlayerDataManager.ZenithGemsMaxed()) {
			// Once the gems are maxed, the flag keeps _Process from re-enabling the purchase
			// button.
			zenithMaxed = true;
			purchaseGemButton.Disabled = true;
		}
	}

	void DoReset() {
		PlayerDataManager.ZenithReset();

		OnGemCountChange();

		// After a reset, every button's level and gem texture is redrawn from the stored upgrade
		// levels.
		for (var i = 0; i < upgButtonArray.Length; ++i) {
			var upgLevel = PlayerDataManager.GetZenithUpgradeLevel(i);
			upgButtonArray[i].SetUpgLevel(upgLevel, gemTex[Utils.clampI(upgLevel, 0, gemTex.Length - 1)]);
		}

		// The button stays disabled until OnUpdate counts the new cooldown down to zero.
		resetButton.Disabled = true;
		resetButtonLabel.SelfModulate = Utils.INACTIVE_GREY_COLOR;
		resetCooldownLabel.Text = PlayerDataManager.GetZenithCooldown() + "";
		resetCooldownLabel.Show();
	}

	public void Toggle() {
		Visible = !Visible;
		if (Visible) {
			// Opening this panel hides the magic UI.
			magicManager.HideMagicUi();
		}
	}

	// triggered by signal, so NO parameter
	public static void TryToClose() {
		// IsInstanceValid covers the case where the static field still points to a node that has
		// already been freed.
		if (instance != null && IsInstanceValid(instance)) {
			instance.Visible = false;
		}
	}
	public void OnWorldChange() {
		TryToClose();
	}

	public void OnDraw(long frame, float part) {

	}

}
