/*
 * Runs a shop panel offering four secret upgrades per world. _Ready wires the item buttons and
 * stores the panel as the static instance used by OpenShop. Open fills every row for the chosen
 * world. Level-up notifications and UpdateData then refresh levels, costs and button states, while
 * purchases go through PlayerDataManager using the same slot + 4 * world index.
 */
using Godot;
using System.Numerics;

public partial class SecretShop : Control, LevelUpListener
{
	[Export] TextureRect backgroundControl;
	[Export] Label shopNameDisplay;
	[Export] SecretShopItem[] itemList;

	[Export] BaseButton close;
	[Export] Texture2D[] backgroundTexArray;
	[Export] Texture2D[] buttonRegTexArray;
	[Export] Texture2D[] buttonPressTexArray;

	[Export] TextureRect costIcon;
	[Export] SecretCurrencyText currencyDisplay;

	/// <summary>
	/// Stays -1 until Open runs, so UpdateData and AttemptPurchaseSecret do nothing before a shop
	/// has been opened.
	/// </summary>
	private int currentWorld = -1;

	/// <summary>
	/// Set in _Ready, so OpenShop needs this node to be ready first.
	/// </summary>
	static SecretShop instance;

	public override void _Ready()
	{
		for (int i = 0; i < 4; i++)
		{
			// Copies the loop variable so each closure keeps its own slot; capturing i directly
			// would leave every button seeing 4.
			int indexToUse = i;
			itemList[i].nameDisplay.Text = "";
			itemList[i].upgradeButton.Pressed += () => { AttemptPurchaseSecret(indexToUse); };
		}

		instance = this;

		close.Pressed += Hide;

		PlayerDataManager.AddListener(this);

		// Has no visible effect yet, because currentWorld is still -1 here.
		OnLevelUp(PlayerDataManager.GetAllUpgradeLevels());
	}


	public override void _ExitTree()
	{
		PlayerDataManager.RemoveListener(this);
	}

	public static void OpenShop(int world)
	{
		instance.Open(world);
	}
	private void Open(int world)
	{
		currentWorld = world;
		backgroundControl.Texture = backgroundTexArray[world];
		shopNameDisplay.Text = "SEC_SHOP_Name" + world;
		costIcon.Texture = SharedGameResources.instance.secretCurrencyIconList[world];
		currencyDisplay.ChangeWorld(world);


		for (int i = 0; i < 4; i++)
		{
			// Four entries per world, so world 2, slot 3 reads entry 3 + 8 = 11.
			UpgradeContainer con = SecretDatabase.upgradeDatabase[i + 4 * world];
			long level = PlayerDataManager.GetSecretShopLevel(world, i);
			itemList[i].upgradeButton.TextureNormal = buttonRegTexArray[world];
			itemList[i].upgradeButton.TexturePressed = buttonPressTexArray[world];
			itemList[i].upgradeButton.TextureDisabled = buttonPressTexArray[world];

			// The button is disabled only when the cost strictly exceeds the balance, so an exact
			// balance still allows the purchase.
			itemList[i].upgradeButton.Disabled = con.GetCost(level) > PlayerDataManager.GetSecretCurrency(currentWorld);

			itemList[i].nameDisplay.Text = con.GetTitleKey(1);
			itemList[i].levelDisplay.UpdateValue(CurrencyManager.GetBigIntForDisplay(level), -1);

			itemList[i].descDisplay.Text = con.GetDescription(level, new long[] {  }, 1);
			itemList[i].descDisplay.SelfModulate = level > 0 ? Utils.DEFAULT_COLOR : Utils.INACTIVE_GREY_COLOR;

			itemList[i].costIcon.Texture = SharedGameResources.instance.secretMiniCurrencyIconList[world];
			itemList[i].costDisplay.UpdateValue(CurrencyManager.GetBigIntForDisplay(con.GetCost(level)), 15 + world);
		}

		
		Visible = true;
	}

	/// <summary>
	/// Refreshes only level, cost and button state; textures, names and descriptions keep the
	/// values Open set.
	/// </summary>
	private void UpdateData()
	{
		if (currentWorld < 0) return;
		for (int i = 0; i < 4; i++)
		{
			UpgradeContainer con = SecretDatabase.upgradeDatabase[i + 4 * currentWorld];
			long level = PlayerDataManager.GetSecretShopLevel(currentWorld, i);


			itemList[i].levelDisplay.UpdateValue(CurrencyManager.GetBigIntForDisplay(level), -1);
			itemList[i].costDisplay.UpdateValue(CurrencyManager.GetBigIntForDisplay(con.GetCost(level)), -1);
			itemList[i].upgradeButton.Disabled = con.GetCost(level) > PlayerDataManager.GetSecretCurrency(currentWorld);
		}
	}

	private void AttemptPurchaseSecret(int buttonIndex)
	{
		if (currentWorld < 0) return;
		// On success, only the description and the sound are updated here.
		if (PlayerDataManager.AttemptSecretShopPurchase(currentWorld * 4 + buttonIndex))
		{
			long level = PlayerDataManager.GetSecretShopLevel(currentWorld, buttonIndex);
			UpgradeContainer con = SecretDatabase.upgradeDatabase[buttonIndex + 4 * currentWorld];

			itemList[buttonIndex].descDisplay.Text = con.GetDescription(level, new long[] {  }, 1);
			itemList[buttonIndex].descDisplay.SelfModulate = level > 0 ? Utils.DEFAULT_COLOR : Utils.INACTIVE_GREY_COLOR;

			AudioManager.PlayAudio(Sfx.UI_MAGIC_BUY, 1f, 1f);
		}
	}

    /// <summary>
    /// The upgradeLevels argument is ignored, and the whole current world is re-read.
    /// </summary>
    public void OnLevelUp(long[] upgradeLevels)
    {
        UpdateData();
    }
}
