/*
 * While the auto-scratch setting is on, scratches tickets on a fixed beat driven by per-frame
 * OnUpdate calls from UpdateCoordinatorNode. Each scratch checks unlock, best win and stock, uses
 * one stock, pays a random share of the best win and floats a popup with the amount over that
 * ticket's button.
 */
using Godot;
using System;

public partial class AutoScratch : Node, LoopListener
{
	//handles actually scratching tickets if the setting is on. they should only do this once they've been unlocked
	[Export] private PackedScene rewardPopupScene;
	[Export] private Node2D popupContainer;
	[Export] private Control[] ticketButtonForSpacingArray;
	[Export] private ScratchTicketButtonDisplay[] ticketButtonDisplays;
	[Export] private Control buttonParent;

	public override void _Ready()
    {
        UpdateCoordinatorNode.instance.AddListener(this);
    }

    public override void _ExitTree()
    {
        UpdateCoordinatorNode.instance.RemoveListener(this);
    }

	/// <summary>
	/// A step happens when frames passes 30, so there is one step every 31 updates. Frames only
	/// count while auto-scratch is on.
	/// </summary>
	const int FRAMES_IN_CYCLE = 30;
	int frames = 0;
	/// <summary>
	/// Starting at CYCLE_MAX makes the first step wrap to 0, so ticket 0 is tried first.
	/// </summary>
	int cycleStep = CYCLE_MAX;
	const int CYCLE_MAX = 10;
    public void OnUpdate(long frame, float[] input)
    {
		if (!PlayerDataManager.GetAutoScratchOn()) return;
		frames++;
		if (frames > FRAMES_IN_CYCLE)
		{
			frames = 0;
			cycleStep++;
			if (cycleStep > CYCLE_MAX) {
				cycleStep = 0;
			}
			// Of the 11 steps, steps 0 to 4 scratch the ticket with that index and steps 5 to 10
			// are idle, so each ticket is tried once every 341 updates.
			switch(cycleStep) {
				case 0:
					autoscratchTicket(cycleStep);
					break;
				case 1:
					autoscratchTicket(cycleStep);
					break;
				case 2:
					autoscratchTicket(cycleStep);
					break;
				case 3:
					autoscratchTicket(cycleStep);
					break;
				case 4:
					autoscratchTicket(cycleStep);
					break;
				default:
					break;
			}
		}
    }
	private void autoscratchTicket(int ticket) {
		// Ticket 0 is exempt from the unlock check.
		if (ticket != 0 && !ScratchWorld.isTicketUnlocked(ticket, PlayerDataManager.GetAllUpgradeLevels())) { //can't use tickets that aren't unlocked
			return;
		}

		// ticket wins are 0.1x-0.5x of the best win for the ticket
		var ticketMax = PlayerDataManager.GetBestTicketWin(ticket);
		if (ticketMax <= 0) {
			return;
		}

		if (PlayerDataManager.GetTicketStock(ticket) <= 0) {
			return;
		}
		
		// Stock is used and its display refreshed before the payout is computed.
		PlayerDataManager.UseTicketStock(ticket);
		ticketButtonDisplays[ticket].UpdateStock();

		try {
			// Randf gives 0 to 1, so the factor runs from 0.1 to 0.5. For example, a best win of
			// 1000 with Randf 0.5 pays 300.
			var win = new System.Numerics.BigInteger((double) ticketMax * (GD.Randf() * 0.4 + 0.1));
	
			SlowCurrencyAdder.instance.DistributeCurrency(1, win);
	
			TicketCompleteManager.instance.MaybeAddExp(ticket, win);
	
			var popup = rewardPopupScene.Instantiate<FloatUpAndFadeControl>();
			popup.Position = ticketButtonForSpacingArray[ticket].Position + buttonParent.Position + new Vector2(64, 27);
			popup.Init();
			popup.Start(0, 1.6f);
			popupContainer.AddChild(popup);
			popup.GetChild<SpriteNumberControlNode>(1).UpdateValue(CurrencyManager.GetBigIntForDisplay(win));
			
			popup.freeOnEnd = true;
		} catch (OverflowException e) {
			GD.PrintErr(e);
			//do nothing. too much money to instantly win.
		}
	}

	public void OnDraw(long frame, float part)
	{

	}
}
