/*
 * Blocks the way out of one world until that world's pass upgrade,
 * GameConstants.upgradeToPass[worldIndex], is bought, and runs all of its animation from frame
 * timers in _Process. Pressing the guard opens the shop in world 0 when at least a million of
 * currency 0 is held; otherwise it shows a speech bubble whose timer starts the guard's rise. The
 * rise hands off to a bounce, and the bounce hands off to a title card. Once the upgrade level is
 * above zero, seen in _Ready or OnLevelUp, the go button is shown, and pressing it notifies every
 * registered BodyguardListener, through a WarningBoard first for world 4 and later. The summoned
 * state is saved in PlayerDataManager, so a reload places the guard at its final height.
 */
using Godot;
using System.Collections.Generic;

public partial class Bodyguard : Node2D, LevelUpListener
{
	[Export]
	public int worldIndex;
	[Export]
	public SpriteFrames bodyguardFrames;
	[Export]
	public float spriteOffsetY;
	[Export]
	public float spriteMoveX;
	[Export]
	public float floorOffsetY;
	[Export]
	public TextureButton guardButton;
	[Export]
	public Node2D speechBubbleElement;
	[Export]
	public SpriteNumberControlNode costValue;
	[Export]
	public TextureRect costIcon;
	[Export]
	public TextureButton goButton;
	[Export]
	public Control requestContainer;
	[Export]
	public Sprite2D resultIcon;
	[Export]
	public Texture2D[] resultTex;
	[Export]
	public Node2D pivot;
	[Export]
	public Node2D titleGroup;
	[Export]
	public Control titleTop;
	[Export]
	public Control titleBot;
	[Export]
	public Sprite2D titleLine;
	[Export]
	public Label titleDisplay;
	[Export]
	public Label verbDisplay;
	[Export]
	public Label payDisplay;
	[Export]
	public SpriteNumberControlNode millionDisplay;
	[Export]
	public TextureRect currencyIconDisplay;
	[Export]
	public PackedScene warningBoardScene;

	/// <summary>
	/// Y the guard button starts from; _Ready replaces this default with spriteOffsetY * 2 - 10
	/// whenever the world is still locked.
	/// </summary>
	float startY = -90;
	float speechTimer;
	bool guardIntro;
	const float guardIntroDuration = 0.7f;
	float introTimer;
	bool guardBounce;
	const float guardBounceDuration = 0.5f;
	float bounceTimer;
	bool guardTitleTime;
	const float LINE_WIDTH = 256f;
	const float LINE_HEIGHT = 4;
	const float TITLE_FULL_DURATION = 3.6f;
	const float FADE_IN_DURATION = 0.8f;
	const float FADE_OUT_DURATION = 0.8f;
	const float MOVE_DIST = 155f;
	float titleTimer;
	bool guardExit;
	const float guardPreExitDuration = 0.36f;
	const float guardExitDuration = 0.2f;
	float exitTimer;
	/// <summary>
	/// Gap from startY to the button's editor position; startY + distanceY is the resting spot used
	/// after the rise and on reload.
	/// </summary>
	float distanceY;
	/// <summary>
	/// Set by OnLevelUp once the pass upgrade is bought; from then on the second half of a rise
	/// closes the shop.
	/// </summary>
	bool readyForShopToClose;
	/// <summary>
	/// True once the upgrade needs no more watching, so OnLevelUp returns at once.
	/// </summary>
	bool skipLevelUpCheckForUnlocked;
	bool hasPlayedSfxAfter;

	const float speechBubbleReveal = 3.0f; // scaleUp + move + wait
	const float speechBubbleResultDuration = 0.4f;
	const float speechBubbleStartTimeout = 5;
	const float speechBubbleTotalDuration = 5.5f; // 3.0 + 0.4 + 5.0 - 2.9
	/// <summary>
	/// The rise starts at 5.14 s, 0.36 s before the bubble hides at 5.5 s, so the two overlap
	/// briefly.
	/// </summary>
	const float speechBubbleStartBodyGuardExit = 5.14f;

	/// <summary>
	/// Notified in the order added: AfterBodyguardAnimIn when a rise ends, and OnGoPressedForReal
	/// when the player may pass.
	/// </summary>
	List<BodyguardListener> bodyguardListeners = new List<BodyguardListener>();

	public override void _Ready()
	{
		// A later world is already unlocked, so this returns before the cost UI, the button
		// handlers and the listener registration are set up.
		if (PlayerDataManager.GetUnlockedWorlds() > worldIndex)
		{
			//hide guard
			guardButton.Hide();
			goButton.Hide();
			skipLevelUpCheckForUnlocked = true;
			return;
		}
		else
		{
			// move UI to safe height
			startY = (spriteOffsetY * 2) - 10;
			// Must be read before the next line overwrites the button position.
			distanceY = guardButton.Position.Y - startY;
			guardButton.Position = new Vector2(guardButton.Position.X, startY);
			// set position when not run
			AnimatedSprite2D guard = pivot.GetChild<AnimatedSprite2D>(0);
			guard.SpriteFrames = bodyguardFrames;
			guard.Position = new Vector2(0, spriteOffsetY);

			long checkID = GameConstants.upgradeToPass[worldIndex];
			long[] upgradeLevels = PlayerDataManager.GetAllUpgradeLevels();

			// The upgrade was bought earlier, so only the go button is needed.
			if (upgradeLevels[checkID] > 0)
			{
				//hide guard
				guardButton.Hide();
				goButton.Show();
				skipLevelUpCheckForUnlocked = true;
			}
			else
			{
				// resume if already summoned
				if (PlayerDataManager.IsBodyguardSummoned(worldIndex))
				{
					// skip guard going up
					guardIntro = false;
					// skip guard titlew
					guardTitleTime = false;
					// reveal at top
					guardButton.Show();
					goButton.Hide();
					// The same spot the rise snaps to at its end, so a reload matches the finished
					// animation.
					guardButton.Position = new Vector2(guardButton.Position.X, startY + distanceY);
					// play 1st frames
					guard.Play("default");
				}
			}
		}
		// set cost UI
		Texture2D costIconTex = SharedGameResources.instance.currencyIconList[worldIndex];
		costIcon.Texture = costIconTex;
		currencyIconDisplay.Texture = costIconTex;
		UpgradeContainer upgrade = UpgradeDatabase.upgradeDatabase[GameConstants.upgradeToPass[worldIndex]];
		costValue.UpdateValue(CurrencyManager.GetBigIntForDisplay(upgrade.GetCost(0)), worldIndex);
		speechBubbleElement.Visible = false;
		guardButton.Pressed += GuardPressed;
		goButton.Pressed += GoPressed;
		// Lets OnLevelUp see a purchase made while this node is live; _ExitTree removes it again.
		PlayerDataManager.AddListener(this);

		// set ui position, after upgrade is set.
		pivot.Position += new Vector2(spriteMoveX, floorOffsetY);
		// For example, world 2 gives "BDYGRD_Name2".
		titleDisplay.Text = "BDYGRD_Name" + worldIndex.ToString();
		verbDisplay.Text = "BDYGRD_Verb" + worldIndex.ToString();
		payDisplay.SelfModulate = Utils.currencyColor[worldIndex];
		
		// With no New Game Plus count a fixed string is shown; otherwise it shows the same level-0
		// cost as costValue.
		if(PlayerDataManager.GetNewGamePlus() <= 0)
		{
			// hardcoded cost for 1st time BodyGuard.
			millionDisplay.UpdateValue("1,000,000", worldIndex);
		}
		else
		{
			millionDisplay.UpdateValue(CurrencyManager.GetBigIntForDisplay(upgrade.GetCost(0)), worldIndex);
		}
		// HIDE! show at request
		titleGroup.Modulate = new Color(1f, 1f, 1f, 0f);
		titleGroup.Hide();
	}

	public override void _ExitTree()
    {
		PlayerDataManager.RemoveListener(this);
    }

	public override void _Process(double delta)
	{
		float dt = (float)delta;
		
		if (speechBubbleElement.Visible)
		{
			speechTimer += dt;
			speechBubbleElement.Modulate = Utils.DEFAULT_COLOR;
			if (speechTimer > speechBubbleReveal)
			{
				// show result icon
				requestContainer.Visible = false;
				resultIcon.Visible = true;
				// Picks index 1 when the pass upgrade's huge entry is positive or its total unlock
				// cost is above 1,000,000, else index 0; for example, a total of 500,000 with huge
				// 0 picks resultTex[0].
				resultIcon.Texture = resultTex[(((GameConstants.huge[GameConstants.upgradeToPass[worldIndex]] > 0) || (GameConstants.totalCostForUnlock[GameConstants.upgradeToPass[worldIndex]] > 1000000)) ? 1 : 0)];
			}
			if (speechTimer > speechBubbleStartBodyGuardExit)
			{
				// The flag check keeps the start sound from replaying on every later frame.
				if (!guardIntro)
				{
					guardIntro = true;
					AudioManager.PlayAudio(Sfx.BODYGUARD_START);
				}
			}
			if (speechTimer > speechBubbleTotalDuration)
			{
				// hide bubble
				speechBubbleElement.Visible = false;
			}
		}
		// guard intro
		if (guardIntro)
		{
			introTimer += dt;
			// move from startY to startY+deltaY over guardIntroDuration
			float i = (introTimer / guardIntroDuration);
			// i runs from 0 to 1 over 0.7 s. j = 4(i² - i) is 0 at both ends and -1 at i = 0.5, so
			// halfway the button is at startY - distanceY. At i = 0.25, j = 4(0.0625 - 0.25) =
			// -0.75.
			float j = 4*(i*i - i);
			guardButton.Position = new Vector2(guardButton.Position.X, startY + (j * distanceY));
			// Only in the second half of the rise, and only after OnLevelUp has seen the purchase.
			if (introTimer > guardIntroDuration / 2)
			{
				if (readyForShopToClose)
				{
					hasPlayedSfxAfter = true;
					UiController.GameOverCloseShop();
				}
			}
			if (introTimer > guardIntroDuration)
			{
				goButton.Show();
				// Snaps to the resting position that _Ready also uses for an already summoned
				// guard.
				guardButton.Position = new Vector2(guardButton.Position.X, (startY  + distanceY));
				guardIntro = false;
				// bounce
				guardBounce = true;
				// Saved so that _Ready later resumes with the guard already shown.
				PlayerDataManager.MarkBodyguardSummoned(worldIndex);
				for (int k = 0; k < bodyguardListeners.Count; k++)
				{
					bodyguardListeners[k].AfterBodyguardAnimIn();
				}
			}
		}
		// bounce
		if (guardBounce)
		{
			bounceTimer += dt;
			// Clamps the timer, then starts the title with its timer reset and its opacity at
			// zero.
			if (bounceTimer >= guardBounceDuration)
			{
				bounceTimer = guardBounceDuration;
				guardBounce = false;
				// upgrade cost title;
				guardTitleTime = true;
				titleTimer = 0;
				titleGroup.Modulate = new Color(1f, 1f, 1f, 0f);
				titleGroup.Show();
			}
			else
			{
				float i = (bounceTimer / guardBounceDuration);
				//				The desired values are y = 0 at x = 0.0, y = 10 at x = 0.5, and y = 0 at x = 1.0 since you want to move 10 pixels up and end at the starting position. For the equation of the form y = a(x-x1)(x-x2), here is what your problem becomes:
				//				a(0-0)(0-1.0) = 0.0
				//				a(0.5-0)(0.5-1.0) = 10
				//				a(1.0-0)(1.0-1.0) = 0.0
				//				The first and last form are clearly true for any value of a. The second can simply be simplified to a(.25) = 10, or a = 40.
				//				So, your final equation for this problem is y = 40(x)(x-1).
				float j = 40f * i * (i - 1f);
				// At i = 0.5, j = 40 · 0.5 · (-0.5) = -10, so the pivot Y is floorOffsetY + 10; at
				// both ends j is 0.
				pivot.Position = new Vector2(spriteMoveX, floorOffsetY - j);
			}
		}
		// TITLE
		if (guardTitleTime)
        {
			// Title timeline: fade in from 0 to 0.8 s, hold until 1.7 s (0.8 + 3.6/4), move until
			// 3.5 s (0.8 + 2.7), fade out until 4.3 s, then reset.
			titleTimer += dt;
			if(titleTimer <= FADE_IN_DURATION)
            {
				// opacity
				titleGroup.Modulate = new Color(1f, 1f, 1f, (titleTimer / FADE_IN_DURATION));
				// width
				
				titleTop.Size = new Vector2(((titleTimer / FADE_IN_DURATION) * LINE_WIDTH * 0.7f), LINE_HEIGHT);
				// The lines grow to 70% and 30% of 256, which is 179.2 and 76.8 px; a position of
				// minus half the width keeps each one centred.
				titleBot.Size = new Vector2(((titleTimer / FADE_IN_DURATION) * LINE_WIDTH * 0.3f), LINE_HEIGHT);
				titleTop.Position = new Vector2(-0.5f * titleTop.Size.X, 0);
				titleBot.Position = new Vector2(-0.5f * titleBot.Size.X, 0);
				// move
				titleGroup.Position = new Vector2(0, -MOVE_DIST * ((titleTimer / FADE_IN_DURATION) / 2));
            }
			else if(titleTimer <= FADE_IN_DURATION + (TITLE_FULL_DURATION / 4f))
            {
				titleTop.Size = new Vector2(LINE_WIDTH * 0.7f, 4);
				titleBot.Size = new Vector2(LINE_WIDTH * 0.3f, 4);
				titleTop.Position = new Vector2(-0.5f * titleTop.Size.X, 0);
				titleBot.Position = new Vector2(-0.5f * titleBot.Size.X, 0);
				titleGroup.Position = new Vector2(0, -0.5f * MOVE_DIST);
            }
			else if(titleTimer <= FADE_IN_DURATION + (TITLE_FULL_DURATION / 4f * 3f))
            {
				titleGroup.Modulate = new Color(1f, 1f, 1f, 1);
				// width
				titleTop.Size = new Vector2(LINE_WIDTH * 0.7f, LINE_HEIGHT);
				titleBot.Size = new Vector2(LINE_WIDTH * 0.3f, LINE_HEIGHT);
				titleTop.Position = new Vector2(-0.5f * titleTop.Size.X, 0);
				titleBot.Position = new Vector2(-0.5f * titleBot.Size.X, 0);
				// i goes from 0 at 1.7 s to 1 at 3.5 s, so Y moves from -77.5 through 0 to +77.5.
				float i = (titleTimer - (FADE_IN_DURATION + (TITLE_FULL_DURATION / 4f))) / (TITLE_FULL_DURATION / 2);
				titleGroup.Position = new Vector2(0, -(0.5f - i) * MOVE_DIST);
			}
			else if(titleTimer <= FADE_IN_DURATION + (TITLE_FULL_DURATION / 4f * 3) + FADE_OUT_DURATION)
            {
				titleGroup.Modulate = new Color(1f, 1f, 1f, 1f - (1 - titleTimer) / FADE_OUT_DURATION);
				// width
				titleTop.Size = new Vector2(LINE_WIDTH * 0.7f * 0.5f, LINE_HEIGHT);
				// During the fade out both lines drop to half their full width.
				titleBot.Size = new Vector2(LINE_WIDTH * 0.3f * 0.5f, LINE_HEIGHT);
				titleTop.Position = new Vector2(-0.5f * titleTop.Size.X, 0);
				titleBot.Position = new Vector2(-0.5f * titleBot.Size.X, 0);
				// move
				titleGroup.Position = new Vector2(0, (0.5f - ((titleTimer - ((FADE_OUT_DURATION * 2) + MOVE_DIST))) / FADE_OUT_DURATION) * MOVE_DIST);
			}
            else
            {
				titleGroup.Modulate = new Color(1f, 1f, 1f, 0);
				titleTop.Size = new Vector2(0, 4);
				titleBot.Size = new Vector2(0, 4);
				titleTop.Position = new Vector2(0, 0);
				titleBot.Position = new Vector2(0, 0);
				titleGroup.Position = new Vector2(0, 0);
				// Clears sizes and offsets and hides the group, which ends the title; the guard
				// button itself stays visible.
				titleGroup.Hide();
				guardTitleTime = false;
            }
        }
		// bounce exit
		if (guardExit)
		{
			exitTimer += dt;
			if (exitTimer >= guardPreExitDuration)
			{
				float i = (exitTimer - guardPreExitDuration) / guardExitDuration;
				pivot.Position = new Vector2(spriteMoveX, floorOffsetY - (7 + (i * 30 * i)));
				if (exitTimer >= guardPreExitDuration + guardExitDuration)
				{
					QueueFree();
				}
			}
			else if (exitTimer > 0)
			{
				float i = (exitTimer / guardPreExitDuration);
				float iMove;
				iMove = exitTimer * 20 - 20;
				pivot.Position = new Vector2(spriteMoveX, floorOffsetY - (5 + 0.7142857142857142857142857142857f * iMove - 0.7142857142857142857142857142857f * iMove * iMove));
			}
		}
	}

	void GuardPressed()
	{
		// return if intro animation
		if (guardIntro || guardTitleTime)
		{
			// Presses are ignored during the rise and the title, but not during the bounce.
			return;
		}
		long checkID = GameConstants.upgradeToPass[worldIndex];
		long[] upgradeLevels = PlayerDataManager.GetAllUpgradeLevels();

		// return if bought
		if (upgradeLevels[checkID] > 0)
		{
			return;
		}
		// open shop if a million is available, else show bubble
		if (worldIndex == 0 && PlayerDataManager.GetCurrency(0) >= 1000000)
		{
			// Only world 0 can open the shop from the guard; every other case shows the bubble,
			// whose timer later starts the rise.
			UiController.OpenShopForBodyguard();
		}
		else
		{
			showBubble();
		}
	}

	void GoPressed()
	{
		long checkID = GameConstants.upgradeToPass[worldIndex];
		long[] upgradeLevels = PlayerDataManager.GetAllUpgradeLevels();
		if (upgradeLevels[checkID] > 0)
		{
			if (worldIndex >= 4)
			{
				// For world 4 and later, the board is given this node; EndGameConfirmed performs
				// the same hide-and-notify as the branch below.
				WarningBoard warning = warningBoardScene.Instantiate<WarningBoard>();
				warning.SetBodyguard(this);
				this.AddChild(warning);
			}
			else
			{
				//hide go button
				goButton.Hide();
				//tell whoever to let them in
				for (int i = 0; i < bodyguardListeners.Count; i++)
				{
					bodyguardListeners[i].OnGoPressedForReal();
				}
			}
		}
		else
		{
			// Before the purchase, go replays the rise and its sound.
			if (!guardIntro)
			{
				guardIntro = true;
				AudioManager.PlayAudio(Sfx.BODYGUARD_START);
			}
		}
	}

	/// <summary>
	/// Does the same as GoPressed's branch for worlds below 4.
	/// </summary>
	public void EndGameConfirmed()
    {
		//hide go button
		goButton.Hide();
		//tell whoever to let them in
		for (int i = 0; i < bodyguardListeners.Count; i++)
		{
			bodyguardListeners[i].OnGoPressedForReal();
		}
	}

	public void OnLevelUp(long[] upgradeLevels)
	{
		if (skipLevelUpCheckForUnlocked)
		{
			return;
		}

		long checkID = GameConstants.upgradeToPass[worldIndex];
		if (upgradeLevels[checkID] > 0)
		{
			// Only the first purchase seen gets past this point, because this flag stops later
			// checks.
			skipLevelUpCheckForUnlocked = true;
			readyForShopToClose = true;
			// Bought while no rise runs: nothing else would show go.
			if (!guardIntro)
				goButton.Show();
		}
	}

	private void showBubble()
	{
		// Only acts while the bubble is hidden, so repeated presses neither restart the timer nor
		// delay the 5.14 s rise.
		if (speechBubbleElement.Visible == false)
		{
			speechBubbleElement.Visible = true;
			speechTimer = 0;
			speechBubbleElement.Modulate = Utils.DEFAULT_COLOR;
			requestContainer.Visible = true;
			resultIcon.Visible = false;
		}
	}

	internal void AddBodyguardListener(BodyguardListener listener)
	{
		// Duplicates are not checked, so a listener added twice is notified twice.
		bodyguardListeners.Add(listener);
	}

}
