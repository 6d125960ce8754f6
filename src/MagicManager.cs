/*
 * Runs the magic upgrade screen. On ready it wires the close and upgrade buttons and fills labels
 * from PlayerDataManager. Each frame it hit-tests the mouse against the slot polygons to light one
 * slot and fill the infobox. Rank, points, XP and levels live in PlayerDataManager, and this node
 * reads them back and redraws after each change. AddMagicXp grants XP with a popup and, on a
 * rank-up, refreshes unlocks and points.
 */
using Godot;
using BigInteger = System.Numerics.BigInteger;

public partial class MagicManager : Node2D
{
	/// <summary>
	/// Minimum rank for each of the nine slots. For example, rank 5 unlocks slots 0 to 3. Lock
	/// labels read entries 1 to 8, because slot 0 has no lock.
	/// </summary>
	int[] rankReq = new int[9] {0,2,3,5,7,10,15,20,25};

	[Export] Control buttonGroupToHide;
	[Export] Node2D magicNotifContainer;
	[Export] ClickableHelper magicMouse;
	[Export] Label totalLevelDisplay;
	[Export] Label pointsDisplay;

	[Export] Sprite2D[] darkSlot;
	[Export] Sprite2D[] litSlot;
	[Export] MagicUpgButton[] buttons;
	[Export] Node2D[] slotNode;
	[Export] Label[] levelDisplay;
	[Export] Sprite2D[] upgradeIcons;
	[Export] Sprite2D[] locks;
	[Export] Label[] lockTextDisplayArray;

	[Export] Label xpDisplay;
	[Export] Sprite2D xpBar;
	/// <summary>
	/// Pixel width of the xpBar region when XP equals the requirement.
	/// </summary>
	const float XP_BAR_LENGTH = 562;
	[Export] Sprite2D xpHat;

	[Export] Label[] upgradeNameDisplayArray;
	[Export] BaseButton closeButton;

	[Export] CollisionPolygon2D[] polygonArray;
	bool[] unlockedStatus = new bool[9];
	/// <summary>
	/// Starts at -2, a value _Process never produces, so the first frame always repaints the lit
	/// slots and the infobox.
	/// </summary>
	int currentlySelectedRegion = -2;

	[Export] Label infoboxTitle;
	[Export] Label infoboxDesc;
	[Export] PackedScene magicXpDisplayScene;
	[Export] PackedScene magicLevelDisplayScene;
	[Export] Node2D tutorialPointer;

	public bool isGolden = false;

	public override void _Ready()
	{
		closeButton.Pressed += HideMagicUi;
		for (int i = 0; i < upgradeNameDisplayArray.Length; i++)
			upgradeNameDisplayArray[i].Text = MagicDatabase.upgradeDatabase[i].GetTitleKey(2);
		for (int i = 0; i < buttons.Length; i++)
			buttons[i].Connect(this, i);

		for (int i = 0; i < lockTextDisplayArray.Length; i++)
			lockTextDisplayArray[i].Text = Utils.TranslationReplace("MAGIC_LOCK_RANK", rankReq[i+1]);

		UpdateMagicRank();
		UpdateMagicPoints();
		UpdateMagicXpDisplay();
		for (int i = 0; i < levelDisplay.Length; i++)
			levelDisplay[i].Text = PlayerDataManager.GetMagicUpgLevel((MagicUpgIndex)i)+"";
	}

	public override void _Process(double delta)
	{
		Vector2 mousePos = GetViewport().GetMousePosition();
		int regionToSelect = -1;
		for (int i = 0; i < polygonArray.Length; i++)
		{
			// Polygon points are local, so the mouse is shifted by each polygon's global position.
			// The first matching polygon wins.
			if (Geometry2D.IsPointInPolygon(mousePos - polygonArray[i].GlobalPosition, polygonArray[i].Polygon))
			{
				regionToSelect = i;
				break;
			}
		}

		// A locked slot under the mouse counts as no selection (-1).
		if (regionToSelect > 0)
			if (!unlockedStatus[regionToSelect])
				regionToSelect = -1;

		// Labels are rewritten only when the hovered slot changes, not on every frame.
		if (currentlySelectedRegion != regionToSelect)
		{
			currentlySelectedRegion = regionToSelect;

			for (int i = 0; i < litSlot.Length; i++)
				litSlot[i].Visible = i == regionToSelect;

			if (regionToSelect < 0)
			{
				infoboxTitle.Text = "MAGIC_BLANK_INFO_TITLE";
				infoboxDesc.Text = "MAGIC_BLANK_INFO_DESC";
				infoboxDesc.SelfModulate = Utils.DESC_BRIGHT;
			}
			else
			{
				infoboxTitle.Text = MagicDatabase.upgradeDatabase[regionToSelect].GetTitleKey(2);
				UpdateMagicDesc(regionToSelect);
			}
		}
	}

	public void HideMagicUi()
	{
		// The UI cannot be closed while the tutorial pointer shows, and ToggleMagicUi likewise
		// keeps it open then.
		if (tutorialPointer.Visible)
			return;

		Visible = false;
		buttonGroupToHide.Visible = !Visible;
	}

	public void ToggleMagicUi()
	{
		Visible = !Visible;

		if (tutorialPointer.Visible) Visible = true;

		if (Visible) ZenithManager.TryToClose();

		buttonGroupToHide.Visible = !Visible;
	}

	private void UpdateMagicRank()
	{
		long rank = PlayerDataManager.GetMagicRank();
		totalLevelDisplay.Text = Utils.TranslationReplace("MAGIC_MY_RANK", rank);

		for (int i = 0; i < unlockedStatus.Length; i++)
		{
			// Slot i unlocks when rank is at least rankReq[i], and slot 0 is always open.
			// locks[i-1] belongs to slot i.
			unlockedStatus[i] = i == 0 || !(rank < rankReq[i]);

			if (i > 0)
				locks[i-1].Visible = !unlockedStatus[i];
			darkSlot[i].Visible = !unlockedStatus[i];
			slotNode[i].Visible = unlockedStatus[i];
		}

		// Hiding the pointer here is what lets the close and toggle methods hide the screen again.
		if (rank > 1)
			tutorialPointer.Hide();
	}

	private void UpdateMagicPoints()
	{
		long pts = PlayerDataManager.GetMagicPoints();
		pointsDisplay.Text = Utils.TranslationReplace("MAGIC_PTS_LEFT", pts);

		for (int i = 0; i < buttons.Length; i++)
			buttons[i].Disabled = pts <= 0;

		pointsDisplay.SelfModulate = pts > 0 ? Utils.DEFAULT_COLOR : Utils.INACTIVE_GREY_COLOR;
	}

	public void AddMagicXp()
	{
		// The cast to long drops any fractional part of the attribute.
		long xpToNotify = (long)PlayerDataManager.GetAttribute(AttributeIndex.DARTS_FIRE_EFFECT);

		double doubleChance = PlayerDataManager.GetAttribute(AttributeIndex.DARTS_MAGIC_DOUBLE_XP_CHANCE);
		// GD.Randf is in [0,1), so a chance of 0.25 doubles about a quarter of grants, and a
		// chance of 1 or more always doubles.
		if (doubleChance > 0) 
			if (GD.Randf() < doubleChance) 
				xpToNotify *= 2;

		FloatUpAndFadeControl xpPopup = magicXpDisplayScene.Instantiate<FloatUpAndFadeControl>();
		xpPopup.Position = new Vector2(0, 0);
		xpPopup.Init();
		xpPopup.Start(0, 1.2f);
		magicNotifContainer.AddChild(xpPopup);
		// Child index 1 of the popup scene must be a SpriteNumberControlNode.
		xpPopup.GetChild<SpriteNumberControlNode>(1).UpdateValue(CurrencyManager.GetBigIntForDisplay(xpToNotify));
		xpPopup.freeOnEnd = true;

		// A true result is handled as a rank-up, so unlocks and points are redrawn only then.
		if (PlayerDataManager.AddMagicXp(xpToNotify))
		{
			UpdateMagicRank();
			UpdateMagicPoints();
			magicMouse.CustomBounce(0.8f);

			MagicRankUpFx mrufx = magicLevelDisplayScene.Instantiate<MagicRankUpFx>();
			mrufx.Play();
			magicNotifContainer.AddChild(mrufx);
			mrufx.Position = new Vector2(24, -14);

			if (WorldController.CURRENT_WORLD == 0)
				AudioManager.PlayAudio(Sfx.DARTS_MAGIC_RANK_UP);
		}

		// The bar is redrawn whether or not the rank rose, since XP changed either way.
		UpdateMagicXpDisplay();
	}

	public void UpdateMagicXpDisplay()
	{
		BigInteger xp = PlayerDataManager.GetMagicXp();
		long reqXp = PlayerDataManager.GetMagicReqXp();
		// Example: 150 XP of 600 required gives 0.25, and Floor(0.25 * 562) is a 140 px bar.
		double fraction = ((double)xp) / reqXp;

		Vector2 regionRes = xpBar.RegionRect.Size;
		regionRes.X = Mathf.Floor((float)fraction * XP_BAR_LENGTH);
		xpBar.RegionRect = new Rect2(xpBar.RegionRect.Position, regionRes);

		xpDisplay.Text = CurrencyManager.GetBigIntForDisplay(xp) + " / " + CurrencyManager.GetBigIntForDisplay(reqXp);
	}

	public void UpdateMagicDesc(int indexToUse)
	{
		long level = PlayerDataManager.GetMagicUpgLevel((MagicUpgIndex)indexToUse);
		// A level-0 upgrade gets the dark tint. Its description is built for the current level
		// with no extra arguments.
		infoboxDesc.SelfModulate = level >= 1 ? Utils.DESC_BRIGHT : Utils.DESC_DARK;
		infoboxDesc.Text = MagicDatabase.upgradeDatabase[indexToUse].GetDescription(level, new long[] { }, 2);
	}

	public override void _Notification(int what)
	{
		// Labels built by TranslationReplace hold formatted text rather than keys, so they are
		// rebuilt when the language changes.
		if (what == NotificationTranslationChanged)
		{
			UpdateMagicRank();
			UpdateMagicPoints();
			UpdateMagicXpDisplay();
			for (int i = 0; i < lockTextDisplayArray.Length; i++)
				lockTextDisplayArray[i].Text = Utils.TranslationReplace("MAGIC_LOCK_RANK", rankReq[i+1]);
		}
	}

	public void OnJackpot()
	{
		// isGolden is public and is not read within this class.
		isGolden = true;
		UpdateMagicPoints();
	}

	internal void OnReset()
	{
		PlayerDataManager.ResetMagic();
		UpdateMagicPoints();
		for (int i = 0; i < levelDisplay.Length; i++)
			levelDisplay[i].Text = PlayerDataManager.GetMagicUpgLevel((MagicUpgIndex)i) + "";

		AudioManager.PlayAudio(Sfx.UI_MAGIC_RESET);
	}

	internal bool AttemptUpgrade(int upgIndex)
	{
		// The pointer is hidden on every attempt, including failed purchases.
		if (tutorialPointer.Visible)
			tutorialPointer.Hide();

		// Level label, description and points are refreshed only when the purchase succeeds.
		if (PlayerDataManager.AttemptPurchaseMagicUpgrade(upgIndex))
		{
			AudioManager.PlayAudio(Sfx.UI_MAGIC_BUY);

			levelDisplay[upgIndex].Text = PlayerDataManager.GetMagicUpgLevel((MagicUpgIndex)upgIndex) + "";
			UpdateMagicDesc(upgIndex);
			UpdateMagicPoints();
			return true;
		}
		return false;
	}
}
