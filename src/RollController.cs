/*
 * Runs one gacha roll from the roll button to its outcome. Pressing roll spends tokens and plays
 * "InsertCoin". When that animation finishes, an item is generated and either accept or trash is
 * offered. Accept starts a timed transfer in _Process that moves transferIcon to the first empty
 * bag slot and then fills it. Trash converts the item into currency and spawns a gain animation.
 * The static ROLL_IN_PROGRESS flag gates the buttons and the spinner shine, and buttonsReady keeps
 * accept and trash inert until the item exists.
 */
using Godot;

public partial class RollController : Node
{
	[Export] public BaseButton rollButton;
	[Export] public Control inventoryFull;
	[Export] public AnimationPlayer animPlayer;
	[Export] public Sprite2D awardIcon;
	[Export] public AnimatedSprite2D awardIconAnim;
	[Export] public Node2D awardNoAnimToggle, awardAnimToggle;
	[Export] public BaseButton acceptButton, trashButton;

	/// <summary>
	/// Stays -1 until the first "InsertCoin" finishes, which is why trash checks for a negative
	/// value.
	/// </summary>
	private int currentItemIndex = -1;
	[Export] public DrawerMovement drawer;
	/// <summary>
	/// Static, so one flag is shared by every instance; only trash or the end of the transfer
	/// clears it.
	/// </summary>
	public static bool ROLL_IN_PROGRESS = false;

	[Export] public Sprite2D transferIcon;
	[Export] private Sprite2D spinner;
	[Export] private Sprite2D spinnerShine;
	[Export] private Node2D spinnerPointer;
	[Export] public BaseButton skipButton;
	private bool isSkipping = false;

	[Export] private Node2D drawerTutorialPointer;

	[Export] private PackedScene gachaGainScene;
	[Export] private Node2D gachaGainContainer;
	[Export] private DraggableItemManager draggableItemManager;

	private const float SPINNER_NO_DURATION = 0.5f;
	/// <summary>
	/// Starts equal to the duration so no shake plays at load; setting it to zero replays the shake
	/// in _Process.
	/// </summary>
	private float spinnerNoTimer = SPINNER_NO_DURATION;

	private bool sendToBoxAnimActive = false;
	private bool sendToBoxAnimSetupComplete = false;
	private float sendToBoxAnimTimer;
	/// <summary>
	/// Added to the slot's GlobalPosition so the moving icon lands on the slot's center rather than
	/// its corner.
	/// </summary>
	private Vector2 CORNER_TO_CENTER_OFFSET = new Vector2(18, 18);
	private const float FADE_DURATION = 0.36f;
	private const float SEND_TO_BOX_ANIM_DELAY = 0.50f;
	private const float SEND_TO_BOX_ANIM_DURATION = 0.75f;
	private Node2D startIcon;
	private Node2D targetSpot;
	private Vector2 targetScale = new Vector2(1f, 1f);
	private Vector2 startIconPosition;
	private float startIconRotation;
	private Vector2 startIconScale;

	private bool buttonsReady = false;

	private int debugOnly;

	/// <summary>
	/// Starts true, so the shine and pointer are written only on the first frame where goState
	/// differs from it.
	/// </summary>
	private bool prevGoState = true;

	public override void _Ready()
	{
		rollButton.Pressed += () =>
		{
			if (ROLL_IN_PROGRESS) { return; }
			if (TokenManager.AttemptPurchase(GachaConst.ROLL_COST[SetManager.CURRENT_SET], true))
			{
				UpdateDrawerTutorialVis(false);
				((CanvasItem)setCollectionManager.setCollectionContainer).Visible = false;
				GumballManager.Close();
				drawer.Slide(false);
				buttonsReady = false;
				ROLL_IN_PROGRESS = true;
				isSkipping = false;
				animPlayer.Play("InsertCoin");
				AudioManager.PlayAudio(Sfx.GACHA_COIN, 1.0f, 1.0f);

				if (PlayerDataManager.GetUpgradeLevel(UpgradeIndex.GachaQuickOpen) > 0)
				{
					skipButton.Show();
				}
			}
			else
			{
				// The purchase failed, so this restarts the spinner "no" shake.
				spinnerNoTimer = 0.0f;
				AudioManager.PlayAudio(Sfx.UI_CANT_AFFORD, 1.0f, 1.0f);
			}
		};
		skipButton.Pressed += () =>
		{
			skipButton.Hide();
			// Pushes the transfer timer past delay plus duration, so a running transfer reaches t
			// >= 1 and finishes on the next frame.
			sendToBoxAnimTimer = SEND_TO_BOX_ANIM_DELAY + SEND_TO_BOX_ANIM_DURATION;
			animPlayer.Advance(50.0);
			isSkipping = true;
		};
		skipButton.Hide();
		animPlayer.AnimationFinished += (animName) =>
		{
			if (animName == "InsertCoin")
			{
				int set = SetManager.CURRENT_SET;
				animPlayer.Play("Award");
				currentItemIndex = GachaItemManager.instance.GenerateItemForSet(set);
				bool canKeep = GachaEquippedItems.bagHasSpace;
				// A duplicate or a full bag offers trash only; inventoryFull explains the second
				// case.
				if (GachaOwnedIems.allFoundItems[currentItemIndex] || !canKeep)
				{
					// Already have this card, show and start trash anim
					acceptButton.Visible = false;
					trashButton.Visible = true;
					inventoryFull.Visible = !canKeep;
				}
				else
				{
					// New card, red card bg and  show packaging bag
					acceptButton.Visible = true;
					trashButton.Visible = false;
					int rarity = GachaItemManager.itemRarities[currentItemIndex];
					gachaAwardFxManager.SetStatus(true, Utils.GACHA_COLOR_RARITY[rarity]);
				}
				// Set only after the item and the buttons are decided, so earlier accept or trash
				// presses are ignored.
				buttonsReady = true;

				Texture2D icon = (Texture2D)GachaItemManager.instance.iconList[currentItemIndex];

				// Ver 1 Decor
				if (set == 0)
				{
					startIcon = awardIconAnim;
					awardIconAnim.Play(currentItemIndex.ToString());
					awardNoAnimToggle.Hide();
					awardAnimToggle.Show();
				}
				// Ver 2 and beyond
				else
				{
					startIcon = awardIcon;
					awardIcon.Texture = icon;
					((DecorAwardAnim)(object)awardIcon).Reset();
					awardNoAnimToggle.Show();
					awardAnimToggle.Hide();
				}

				transferIcon.Texture = icon;
			}
			else if (animName == "Award")
			{
				isSkipping = false;
				int rarity = GachaItemManager.itemRarities[currentItemIndex];
				if (rarity == 2)
				{
					AchievementManager.UnlockAchievement(Achievement.GET_BLUE_GACHA);
				}
				else if (rarity == 3)
				{
					AchievementManager.UnlockAchievement(Achievement.GET_PURPLE_GACHA);
				}
				else if (rarity == 4)
				{
					AchievementManager.UnlockAchievement(Achievement.GET_ORANGE_GACHA);
				}
				else if (rarity == 5)
				{
					AchievementManager.UnlockAchievement(Achievement.GET_PEARLESCENT_GACHA);
				}
			}
		};

		acceptButton.Pressed += () =>
		{
			if (!ROLL_IN_PROGRESS) { return; }
			if (sendToBoxAnimActive) { return; }
			if (!buttonsReady) { return; }
			// A slot counts as empty when its itemIconIndex is negative; if none is empty, the
			// press does nothing.
			for (int i = 0; i < draggableItemManager.bagList.Count; i++)
			{
				if (draggableItemManager.bagList[i].itemIconIndex < 0)
				{
					sendToBoxAnimActive = true;
					sendToBoxAnimTimer = 0;
					sendToBoxAnimSetupComplete = false;
					drawer.Slide(true);
					gachaAwardFxManager.SetStatus(false, Utils.DEFAULT_COLOR);
					targetSpot = draggableItemManager.bagList[i].displayIcon;
					return;
				}
			}
		};
		trashButton.Pressed += () =>
		{
			if (!ROLL_IN_PROGRESS) { return; }
			if (!buttonsReady) { return; }
			// The roll ends here even if the index check below returns early.
			animPlayer.Play("RESET");
			ROLL_IN_PROGRESS = false;
			if (currentItemIndex < 0) { return; }
			acceptButton.Hide();
			trashButton.Hide();
			System.Numerics.BigInteger score;
			bool secret = false;
			// With the upgrade, about one trash in ten (Randf below 0.1) pays secret currency
			// instead of the normal score.
			if (PlayerDataManager.GetUpgradeLevel(UpgradeIndex.GachaSecretShop) > 0 && GD.Randf() < 0.1f)
			{
				secret = true;
				score = GachaCalc.GetSecretVal(SetManager.CURRENT_SET);
				PlayerDataManager.AddSecretCurrency(4, score);
			}
			else
			{
				score = GachaCalc.GetScore(SetManager.CURRENT_SET, currentItemIndex);
				PlayerDataManager.AddCurrency(4, score);
			}

			UpdateDrawerTutorialVis(true);
			BigGachaAnim anim = gachaGainScene.Instantiate<BigGachaAnim>();
			anim.Play(score, secret);
			gachaGainContainer.AddChild(anim);
		};
	}

	[Export] public OddsManager oddsManager;
	[Export] public SetCollectionManager setCollectionManager;
	public void OpenAudioCue() 
	{
		// Reads the rarity of the current item, so it needs a generated index; the sound plays
		// only when CURRENT_WORLD is 4.
		int rarity = GachaItemManager.itemRarities[currentItemIndex];
		if (WorldController.CURRENT_WORLD == 4)
		{
			AudioManager.PlayAudioWithInfo(Sfx.GACHA_NEW, rarity, 1.0f, 1.0f);
		}
	}

	[Export] public GachaAwardFxManager gachaAwardFxManager;
	public override void _Process(double delta)
	{
		// Skip Button
		if (isSkipping)
		{
			// A large Advance jumps the animation to its end; this runs one frame after the skip
			// press, alongside the FX skip.
			animPlayer.Advance(50.0);
			gachaAwardFxManager.Skip();
			isSkipping = false;
		}
		// Spinner NO shake
		if (spinnerNoTimer < SPINNER_NO_DURATION)
		{
			spinnerNoTimer += (float)delta;
			// t is clamped at 1, so sin(t·π·3) ends back at 0; for example t = 1/6 gives the peak
			// tilt of 0.25 rad.
			float t = spinnerNoTimer / SPINNER_NO_DURATION;
			if (t > 1.0f) { t = 1.0f; }
			// 3 = Number of Shakes
			spinner.Rotation = Mathf.Sin(t * Mathf.Pi * 3) * 0.25f;
		}
		// Spinner visual active state check
		bool goState = !ROLL_IN_PROGRESS && TokenManager.GetTokenCount() >= GachaConst.ROLL_COST[SetManager.CURRENT_SET];
		if (goState != prevGoState)
		{
			prevGoState = goState;
			spinnerShine.Visible = goState;
			// The pointer hint shows only while fewer than 3 items are owned.
			spinnerPointer.Visible = GachaOwnedIems.TotalCount < 3 && goState;
		}
		// Animation after item sent to deck
		if (sendToBoxAnimActive)
		{
			sendToBoxAnimTimer += (float)delta;
			// Fade effect on accept button
			float fadeT = sendToBoxAnimTimer / FADE_DURATION;
			// Alpha falls linearly: 0.5 at 0.18 s, 0 from 0.36 s on.
			acceptButton.Modulate = new Color(1.0f, 1.0f, 1.0f, Mathf.Max(0.0f, 1.0f - fadeT));
			// Transfer animation
			if (sendToBoxAnimTimer > SEND_TO_BOX_ANIM_DELAY)
			{
				// Setup
				if (!sendToBoxAnimSetupComplete)
				{
					transferIcon.Show();
					startIcon.Hide();
					startIconPosition = startIcon.Position;
					startIconRotation = startIcon.Rotation;
					startIconScale = startIcon.Scale;
					sendToBoxAnimSetupComplete = true;
				}
				// Lerp
				float t = (sendToBoxAnimTimer - SEND_TO_BOX_ANIM_DELAY) / SEND_TO_BOX_ANIM_DURATION;
				transferIcon.Position = Utils.smoothstep(startIconPosition, targetSpot.GlobalPosition + CORNER_TO_CENTER_OFFSET, t);
				transferIcon.Rotation = Utils.smoothstep(startIconRotation, 0.0f, t);
				transferIcon.Scale = Utils.smoothstep(startIconScale, targetScale, t);
				// End
				if (t >= 1.0f)
				{
					skipButton.Hide();
					acceptButton.Hide();
					trashButton.Hide();
					startIcon.Hide();
					sendToBoxAnimActive = false;
					ROLL_IN_PROGRESS = false;
					transferIcon.Hide();
					// The slot's container receives the item index only after the icon arrives,
					// then the odds are refreshed.
					targetSpot.GetParent<DraggableItemContainer>().UpdateContents(currentItemIndex, true);
					oddsManager.OnNewItem();
					acceptButton.Modulate = Utils.DEFAULT_COLOR;
					acceptButton.Hide();
					animPlayer.Play("RESET");
					drawer.Slide(false);
				}
			}
		}
	}

	private void UpdateDrawerTutorialVis(bool shouldBeVisible)
	{
		if (drawerTutorialPointer != null && IsInstanceValid(drawerTutorialPointer))
		{
			// The pointer appears only when asked for and at least one item is owned.
			drawerTutorialPointer.Visible = shouldBeVisible && GachaOwnedIems.TotalCount > 0;
		}
	}
}
