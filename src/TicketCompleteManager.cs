using Godot;
using System;
using System.Numerics;


public partial class TicketCompleteManager : Node
{
	public static TicketCompleteManager instance;


	public override void _Ready()
	{
		instance = this;
	}

	public void MaybeAddExp(int ticketIndex, BigInteger pointDiff)
	{
		// Tickets gain no XP until the ScratchAbbacus upgrade has at least one level.
		if (PlayerDataManager.GetUpgradeLevel(UpgradeIndex.ScratchAbbacus) <= 0)
		{
			return;
		}

		// Calculate XP gain with multiplier
		BigInteger gainXp = (BigInteger)Math.Ceiling((double)pointDiff * PlayerDataManager.GetAttribute(AttributeIndex.SCRATCH_XP_GAIN_MUL));

		// Get current level and XP
		long toCheckLevel = PlayerDataManager.GetTicketLevel(ticketIndex);
		BigInteger tempXp = PlayerDataManager.GetTicketXp(ticketIndex);

		// Add the gained XP
		tempXp += gainXp;

		// Check for level ups
		bool levelUp = false;
		int safetyCheck = 1000;  // Safety check against endless level ups

		// Each level costs 1.75 times the last, so one large gain can cross several levels; after
		// 1000 the loop stops and keeps the leftover XP.
		while (tempXp >= GetRequiredExp(ticketIndex, toCheckLevel))
		{
			tempXp -= GetRequiredExp(ticketIndex, toCheckLevel);
			toCheckLevel++;
			levelUp = true;

			safetyCheck--;
			if (safetyCheck <= 0)
			{
				break;
			}
		}

		// Play sound on level up
		if (levelUp && WorldController.CURRENT_WORLD == 1)
		{
			// Pitch rises 0.1 per ticket: ticket 0 plays at 0.8, ticket 2 at 1.0.
			AudioManager.PlayAudio(Sfx.SCRATCH_TICKET_LVL_UP, 1, 0.8f + ticketIndex * 0.1f);
		}

		// Update the ticket level and remaining XP
		PlayerDataManager.UpdateTicketLevelXp(ticketIndex, toCheckLevel, tempXp);
	}


	public static BigInteger GetRequiredExp(int ticketIndex, long level)
	{
		// Example: base XP 10 at level 2 needs floor(10 * 3.0625) = 30.
		return new BigInteger(Math.Floor(ScratchConst.ticketBaseXp[ticketIndex] * Math.Pow(1.75, level)));
	}
}
