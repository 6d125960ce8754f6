/*
 * Runs the scratch-ticket screen. It reveals ticket buttons, level panels and the two frog panels
 * as upgrades unlock, and keeps at most one game instance per ticket type. Pressing a ticket
 * button either reshows a stashed instance or spends one stock to create a new one. Ticket
 * instances call back through CompleteTicket, AddCurrency, ShowBigWin, ShowJackpotWin and
 * PopupSecretNumbers. Listeners are registered in _Ready and removed in _ExitTree.
 */
using Godot;
using System;
using BigInteger = System.Numerics.BigInteger;

public partial class ScratchWorld : Node2D, LevelUpListener,  AbbacusListener, JackpotListener, WorldManager
{
	[Export] private BaseButton[] ticketButtons;
	[Export] private ScratchTicketButtonDisplay[] ticketButtonDisplays;
	[Export] private Control[] ticketLevelStatus;
	[Export] private SpriteNumberControlNode[] ticketLevelValue;
	[Export] private ProgressBar[] ticketLevelProgress;
	[Export] private Node2D ticketContainer;
	[Export] private PackedScene[] ticketScenes;

	[Export] private TextureButton frogAccountantButton;
	[Export] private TextureButton frogAbbacusButton;
	[Export] private CanvasItem frogAccountantUi;
	[Export] private CanvasItem frogAbbacusUi;
	[Export] private PackedScene miniCurrencyScene;
	[Export] private PackedScene bigWinScene;
	[Export] private PackedScene jackpotWinScene;
	[Export] private SpriteNumberPoolNode numberPoolNodeSecret;
	/// <summary>
	/// Indexed by ticket type and sized to ticketButtons; a null slot means that ticket type has no
	/// game in progress.
	/// </summary>
	private ScratchGameMode[] ticketInstance;

	private int activeTicket = -1;
	[Export] private Control uiScratchButtonGroup;

	public void OnLevelUp(long[] upgradeLevels)
	{
		bool abbacusUnlocked = upgradeLevels[(int)UpgradeIndex.ScratchAbbacus] > 0;
		// Runs only on the call where the abbacus first unlocks. It shows level panels just for
		// unlocked tickets and refreshes their values.
		if (!frogAbbacusButton.Visible && abbacusUnlocked)
		{
			frogAbbacusButton.Visible = true;
			for (int i = 0; i < ticketLevelStatus.Length; i++)
			{
				ticketLevelStatus[i].Visible = isTicketUnlocked(i, upgradeLevels);
				UpdateTicketLevelStatus(i); // this fixes continue not loading ticket level correctly
			}
		}
		if (!frogAccountantButton.Visible && upgradeLevels[(int)UpgradeIndex.ScratchAccountant] > 0)
		{
			frogAccountantButton.Visible = true;
		}
		// Index 4 is the last entry in ticketUnlockIndexArray, so once it is visible every ticket
		// button is shown. This needs at least five buttons.
		if (ticketButtons[4].Visible) // already unlocked
		{
			return;
		}
		// Starts at 1 because ticket 0 is made visible in _Ready.
		for (int i = 1; i < ticketButtons.Length; i++)
		{
			if (isTicketUnlocked(i, upgradeLevels))
			{
				ticketButtons[i].Show();
				if (abbacusUnlocked)
				{
					ticketLevelStatus[i].Show();
					((AbbacusUiManager)(object)frogAbbacusUi).UnlockTicket(i);
				}
			}
		}
	}

	/// <summary>
	/// Shows the ticket level and fills the bar with xp over required xp, floored at 1%. For
	/// example, 30 xp of 120 gives 0.25 and a value of 25, while 0 xp still shows 1.
	/// </summary>
	public void UpdateTicketLevelStatus(int i)
	{
		long level = PlayerDataManager.GetTicketLevel(i);
		BigInteger currentXp = PlayerDataManager.GetTicketXp(i);
		ticketLevelValue[i].UpdateValue(CurrencyManager.GetBigIntForDisplay((BigInteger)level));
		double progress = (double)currentXp / (double)TicketCompleteManager.GetRequiredExp(i, level);
		progress = Math.Max(.01, progress);
		ticketLevelProgress[i].Value = 100.0 * progress;

	}

	/// <summary>
	/// Maps a ticket index to its unlock upgrade. Entry 0 is never read, because isTicketUnlocked
	/// short-circuits for ticket 0.
	/// </summary>
	private static int[] ticketUnlockIndexArray = new int[]{
		0, (int)UpgradeIndex.ScratchUnlockGreenTicket, (int)UpgradeIndex.ScratchUnlockPurpleTicket, (int)UpgradeIndex.ScratchUnlockBlueTicket, (int)UpgradeIndex.ScratchUnlockGreyTicket
	};

	public static bool isTicketUnlocked(int ticketIndex, long[] upgradeLevels)
	{
		return ticketIndex == 0 || upgradeLevels[ticketUnlockIndexArray[ticketIndex]] > 0;
	}

	public override void _Ready()
	{
		frogAbbacusButton.Visible = false;
		frogAccountantButton.Visible = false;

		ticketInstance = new ScratchGameMode[ticketButtons.Length];

		// Opening either frog panel closes the other, so at most one is visible.
		frogAccountantButton.Pressed += () =>
		{
			frogAccountantUi.Visible = !frogAccountantUi.Visible;
			frogAbbacusUi.Visible = false;
		};
		frogAbbacusButton.Pressed += () =>
		{
			frogAbbacusUi.Visible = !frogAbbacusUi.Visible;
			frogAccountantUi.Visible = false;
		};
		for (int i = 0; i < ticketLevelStatus.Length; i++)
		{
			ticketLevelStatus[i].Visible = false;
		}
		for (int i = 0; i < ticketButtons.Length; i++)
		{
			// Copies the loop index so each handler captures its own ticket number.
			var selectedTicket = i;
			ticketButtons[selectedTicket].Visible = selectedTicket == 0;
			ticketButtons[selectedTicket].Pressed += () =>
			{
				if (selectedTicket == (int)ScratchTicketType.Regular)
				{
					PlayerDataManager.UpdateTutCounter(TutorialCounter.TUTORIAL_ORANGE_TICKET, 1);
				}
				if (selectedTicket == activeTicket)
				{
					return;
				}
				// A stashed ticket is reshown and reactivated without spending stock.
				if (ticketInstance[selectedTicket] != null) // stashed
				{
					for (int i = 0; i < ticketInstance.Length; i++)
					{
						if (ticketInstance[i] != null)
						{
							ticketInstance[i].Hide();
						}
					}
					ticketInstance[selectedTicket].Show();
					ticketInstance[selectedTicket].ReActivate();
				}
				else
				{
					// With no stock the press is ignored, and the current ticket stays visible.
					if (PlayerDataManager.GetTicketStock(selectedTicket) <= 0)
					{
						return;
					}
					// Stock is spent before the instance is created, and the button display is
					// then refreshed to match.
					PlayerDataManager.UseTicketStock(selectedTicket);
					for (int i = 0; i < ticketInstance.Length; i++)
					{
						if (ticketInstance[i] != null)
						{
							ticketInstance[i].Hide();
						}
					}
					ticketButtonDisplays[selectedTicket].UpdateStock();
					ticketInstance[selectedTicket] = ticketScenes[selectedTicket].Instantiate<ScratchGameMode>();
					ticketInstance[selectedTicket].scratchWorld = this;
					ticketContainer.AddChild(ticketInstance[selectedTicket]);
					// The new instance is added hidden, while the stashed path calls Show.
					ticketInstance[selectedTicket].Visible = false;
				}
				ticketButtonDisplays[selectedTicket].PressFull();
				for (int i = 0; i < ticketButtons.Length; i++)
				{
					ticketButtonDisplays[i].MarkSelected(i == selectedTicket);
				}
				frogAbbacusUi.Visible = false;
				frogAccountantUi.Visible = false;
			};
		}
		for (int i = 0; i < ticketButtonDisplays.Length; i++)
		{
			// Seeds each display's recordedLevel with the saved ticket level.
			ticketButtonDisplays[i].recordedLevel = PlayerDataManager.GetTicketLevel(i);
		}
		PlayerDataManager.AddJackpotListener(this);
		PlayerDataManager.AddAbbacusListener(this);
		PlayerDataManager.AddListener(this);

		// Applies the saved upgrade levels once, so loaded progress reveals its buttons and
		// panels.
		OnLevelUp(PlayerDataManager.GetAllUpgradeLevels());
	}

    public override void _ExitTree()
    {
        PlayerDataManager.RemoveListener(this);
        PlayerDataManager.RemoveAbbacusListener(this);
        PlayerDataManager.RemoveJackpotListener(this);
    }

    internal void CompleteTicket(int v)
	{
		ticketInstance[v].MarkDone();
		// Clearing the slot means the next press of this button spends fresh stock.
		ticketInstance[v] = null;
		ticketButtonDisplays[v].MarkSelected(false);
		// Shows the tutorial pointer once the regular tickets run out, provided the
		// ScratchRewards0 upgrade is owned.
		if (v == (int)ScratchTicketType.Regular && PlayerDataManager.GetTicketStock((int)ScratchTicketType.Regular) == 0 &&
			PlayerDataManager.GetUpgradeLevel(UpgradeIndex.ScratchRewards0) > 0)
		{
			TutorialBackToDartsPointer.ShowPointer();
		}
	}

    public void OnTicketChange(int ticketIndex)
    {
        ticketButtonDisplays[ticketIndex].MaybeLevelUp(ticketIndex);
        UpdateTicketLevelStatus(ticketIndex);
    }

    public void AddCurrency(BigInteger amount)
    {
        // Currency goes through SlowCurrencyAdder, and a popup is shown at a fixed screen
        // position.
        SlowCurrencyAdder.instance.DistributeCurrency(1, amount);
        MiniCurrencyPopup miniCurrency = miniCurrencyScene.Instantiate<MiniCurrencyPopup>();
        miniCurrency.SetCurrencyAndPosition(amount, 1, new Vector2(960f, 28f));
        AddChild(miniCurrency);
    }

    public void OnJackpot(int jackpot)
    {
        ShowJackpotWin(jackpot);
    }

    internal void ShowJackpotWin(int jackpot)
    {
		JackpotAnim jackpotAnim = jackpotWinScene.Instantiate<JackpotAnim>();
		ticketContainer.AddChild(jackpotAnim);
		jackpotAnim.Position = new Vector2(480, 270);
		jackpotAnim.Play(jackpot);
		AudioManager.PlayAudio(Sfx.SCRATCH_JACKPOT_WIN, 1);
    }

    internal void ShowBigWin()
    {
        BigWinAnim bigWinAnim = bigWinScene.Instantiate<BigWinAnim>();
        ticketContainer.AddChild(bigWinAnim);
        bigWinAnim.Position = new Vector2(480, 270);
        bigWinAnim.Play();
    }

    internal void PopupSecretNumbers(Vector2 position, BigInteger score)
    {
        // Builds the text as "+" and the display amount followed by "i", converts it to sprite
        // indices, and spawns it at the given position with the current frame.
        numberPoolNodeSecret.CreateInstance(position,UpdateCoordinatorNode.instance.frame,SpriteNumberManager.StringToIndexArray($"+{CurrencyManager.GetBigIntForDisplay(score)}i"));
    }

    public void OnWorldTransitonStatus(bool isBackToGameplay)
    {
		// Leaving gameplay also closes both frog panels. Returning leaves them closed.
		if (!isBackToGameplay)
		{
			frogAbbacusUi.Visible = false;
			frogAccountantUi.Visible = false;
		}
		ticketContainer.Visible = isBackToGameplay;
		uiScratchButtonGroup.Visible = isBackToGameplay;
    }
}
