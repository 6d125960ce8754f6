/*
 * Keeps the left-panel multiplier displays in step with player progress. All dice displays and the
 * card display start hidden. Each is revealed once its entry in the upgrade-level array passes
 * zero. After that, a display's text is refreshed only when the matching mini-game score or best
 * poker hand improves.
 */
using Godot;

public partial class LeftPanelManager : Node, LevelUpListener
{
	[Export] LeftPanelDisplay[] diceDisplay;
	[Export] LeftPanelDisplay cardDisplay;
	[Export] Label cardDisplayHandLabel;
	/// <summary>
	/// Starting at -1 means the first lookup of any hand index of zero or more updates the label.
	/// </summary>
	int currentBestHand = -1;

    public override void _Ready()
	{
		for (int i = 0; i < diceDisplay.Length; i++)
		{
			diceDisplay[i].visControl.Visible = false;
		}
		cardDisplay.visControl.Visible = false;

		PlayerDataManager.AddListener(this);

		// Applies the levels held at load time, so displays already unlocked in saved progress
		// appear right away.
		OnLevelUp(PlayerDataManager.GetAllUpgradeLevels());
    }

	public override void _ExitTree()
	{
		// Unregisters so the player data no longer calls back into a node that has left the tree.
		PlayerDataManager.RemoveListener(this);
    }

	public void CheckUpdateBestHand()
	{
		int bestHand = PlayerDataManager.GetBestHand();
		// Only a strictly better hand index changes the display; equal or lower values are
		// ignored.
		if(bestHand > currentBestHand)
		{
			currentBestHand = bestHand;
			float currentCardMulti = CardScore.handMulti[currentBestHand];
            cardDisplayHandLabel.Text = CardScore.GetHandText((CardScore.PokerHands)currentBestHand);
            cardDisplay.multiplierDislpay.UpdateValue(NumberFormat.ThreeDigits(currentCardMulti), -1);
        }
	}

	public void OnLevelUp(long[] upgradeLevels)
	{
		// The visibility check makes each reveal and its first value update happen only once.
		if(diceDisplay[0].visControl.Visible == false && upgradeLevels[105] > 0)
		{
			diceDisplay[0].visControl.Visible = true;
			diceDisplay[0].multiplierDislpay.UpdateValue(NumberFormat.ThreeDigits(PlayerDataManager.GetMiniGameMulti(0)), -1);
        }
        if (diceDisplay[1].visControl.Visible == false && upgradeLevels[107] > 0)
        {
            diceDisplay[1].visControl.Visible = true;
            diceDisplay[1].multiplierDislpay.UpdateValue(NumberFormat.ThreeDigits(PlayerDataManager.GetMiniGameMulti(1)), -1);
        }
        if (diceDisplay[2].visControl.Visible == false && upgradeLevels[109] > 0)
        {
            diceDisplay[2].visControl.Visible = true;
            diceDisplay[2].multiplierDislpay.UpdateValue(NumberFormat.ThreeDigits(PlayerDataManager.GetMiniGameMulti(2)), -1);
        }
        if (cardDisplay.visControl.Visible == false && upgradeLevels[117] > 0)
        {
            cardDisplay.visControl.Visible = true;
            // Shows a multiplier of 1 first; the best-hand check that follows overwrites it
            // whenever a hand is recorded.
            cardDisplay.multiplierDislpay.UpdateValue(NumberFormat.ThreeDigits(1d), -1);
            CheckUpdateBestHand();
        }
    }

	internal void CheckUpdateMiniGamePts(int normalizedGameIndex, double currentPoints)
	{
		if(PlayerDataManager.MaybeUpdateMiniGameScores(normalizedGameIndex, currentPoints))
		{
			// The index is used directly into diceDisplay, so it must be a valid index of that
			// array.
			diceDisplay[normalizedGameIndex].multiplierDislpay.UpdateValue(NumberFormat.ThreeDigits(PlayerDataManager.GetMiniGameMulti(normalizedGameIndex)), -1);
		}
    }
}
