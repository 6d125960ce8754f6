/*
 * Pays the player a timed currency award worked out from the best recorded win of each unlocked
 * ticket, and shows that state in a window. UpdateBestWins recomputes the cached payout and
 * refreshes the bars and labels; it runs on ready, on level-up, on translation change, on jackpot
 * and through the static BestTicketWinsUpdated hook. _Process fills a timer scaled by speed and,
 * each time it passes the base time, pays the cached amount, sometimes tenfold. The static
 * instance is set in _Ready, so the static hook needs a ready node.
 */
using Godot;
using System;

public partial class AccountantUiManager : Node2D, LevelUpListener
{
	public const float ACCOUNTANT_BASE_TIME = 30;

	[Export] public AccountantBar[] accountantBars;
	[Export] public MaxLengthLabel generatingWinsLabel;
	[Export] public Label timeLeftLabel;
	[Export] public Sprite2D progressBar;
	[Export] public SpriteNumberControlNode gainCurrencyValue;
	[Export] public TextureButton closeWindowButton;

	[Export] private FloatUpAndFadeControl awardPopupContainer;
	[Export] private TextureRect[] awardPopupMiniIconArray;
	[Export] private SpriteNumberControlNode awardPopupValueDisplay;
	[Export] private ClickableHelper frogButtonUi;

	/// <summary>
	/// Starts at -1 so the first computed count differs and the label is written on the first
	/// processed frame.
	/// </summary>
	private int prevSecondsLeft = -1;
	/// <summary>
	/// Cached payout, recomputed only by UpdateBestWins and read at each payout.
	/// </summary>
	System.Numerics.BigInteger distributionMoney;
	float timer;
	static AccountantUiManager instance;
	bool isGolden;

	public override void _Ready()
	{
		instance = this;

		closeWindowButton.Pressed += Hide;

		for (int i = 0; i < awardPopupMiniIconArray.Length; i++)
		{
			awardPopupMiniIconArray[i].Hide();
		}

		PlayerDataManager.AddListener(this);
		UpdateBestWins();
	}

	public override void _ExitTree()
	{
		PlayerDataManager.RemoveListener(this);
	}


	public static void BestTicketWinsUpdated()
	{
		instance.UpdateBestWins();
	}

	void UpdateBestWins()
	{
		long[] upgradeLevels = PlayerDataManager.GetAllUpgradeLevels();
		double total = 0;
		for(int i = 0; i < accountantBars.Length; i++)
		{
			if (ScratchWorld.isTicketUnlocked(i, upgradeLevels))
			{
				System.Numerics.BigInteger bestWin = PlayerDataManager.GetBestTicketWin(i);
				// Summed as double and rounded up to a BigInteger once the percentage is applied.
				total += (double)bestWin;
				accountantBars[i].Visible = true;
				accountantBars[i].bestWinValue.UpdateValue(CurrencyManager.GetBigIntForDisplay(bestWin));
				
				// The mini icon is only ever shown here, never hidden again.
				if(bestWin > 0)
				{
					awardPopupMiniIconArray[i].Visible = true;
				}
			}
			else
			{
				accountantBars[i].Visible = false;
			}
		}

		double percentReward = PlayerDataManager.GetAttribute(AttributeIndex.SCRATCH_ACCOUNTANT_REWARDS);
		if (isGolden) percentReward *= 1.1;
		generatingWinsLabel.Text = Utils.TranslationReplace("GENERATING_WINS", NumberFormat.TwoDecimalsMax(percentReward * 100));
		generatingWinsLabel.ForceCheck();

		// Example: best wins 100 and 250 with a reward of 0.05 give 17.5, rounded up to 18.
		distributionMoney = new System.Numerics.BigInteger(Math.Ceiling(total * percentReward));
		string valueText = CurrencyManager.GetBigIntForDisplay(distributionMoney);
		gainCurrencyValue.UpdateValue(valueText);
	}

	public override void _Process(double delta)
	{
		if (PlayerDataManager.GetUpgradeLevel(UpgradeIndex.ScratchAccountant) <= 0)
		{
			return;
		}


		double speed = PlayerDataManager.GetAttribute(AttributeIndex.SCRATCH_ACCOUNTANT_SPEED);
		if (isGolden) speed *= 1.2;

		// The timer counts scaled seconds: at speed 2 it reaches 30 in 15 real seconds.
		timer += (float)(delta * speed);

		if (timer > ACCOUNTANT_BASE_TIME)
		{
			timer = 0;

			// The tenfold chance applies to a copy, so the cached amount stays unchanged.
			System.Numerics.BigInteger money = distributionMoney;
			if (GD.Randf() < PlayerDataManager.GetAttribute(AttributeIndex.SCRATCH_ACCOUNTANT_10x_CHANCE))
			{
				money *= 10;
			}

			if (money > 0)
			{
				SlowCurrencyAdder.instance.DistributeCurrency(1, money);

				awardPopupValueDisplay.UpdateValue(CurrencyManager.GetBigIntForDisplay(money));
				awardPopupContainer.Start(0, 1.6f);
				frogButtonUi.CustomBounce(0.72f);

				if(WorldController.CURRENT_WORLD == 1)
					AudioManager.PlayAudio(Sfx.SCATCH_CASH);
			}
		}

		progressBar.Scale = new Vector2(timer / ACCOUNTANT_BASE_TIME, 1);
		// Example: timer 12 at speed 2 leaves (30 - 12) / 2 = 9 seconds.
		int secondsLeft = Mathf.CeilToInt((ACCOUNTANT_BASE_TIME - timer) / speed);
		if(secondsLeft != prevSecondsLeft)
		{
			prevSecondsLeft = secondsLeft;
			timeLeftLabel.Text = Utils.TranslationReplace("ACCOUNTANT_SEC_LEFT", secondsLeft);
		}

	}

	public void OnLevelUp(long[] upgradeLevels)
	{
		UpdateBestWins();
	}

	internal void OnJackpot()
	{
		// Nothing here clears the flag, so rewards stay at 1.1x and speed at 1.2x afterwards.
		isGolden = true;
		UpdateBestWins();
	}

	public override void _Notification(int what)
	{
		if(what == (int)NotificationTranslationChanged)
		{
			UpdateBestWins();
		}
	}
}
