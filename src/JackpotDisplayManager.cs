/*
 * Shows the jackpot ticket panel and keeps each square's texture in step with player progress. It
 * registers for level-up and jackpot events in _Ready and unregisters in _ExitTree; both events
 * refresh every square. The panel shows only while hovered and after the ScratchJackpot upgrade is
 * bought.
 */
using Godot;

public partial class JackpotDisplayManager : Node, LevelUpListener, JackpotListener
{
    [Export]
	private Control jackpotContainer;
    [Export]
    private JackpotDisplaySquare[] jackpotSquareArray;
	[Export]
	private Texture2D unknownTicketTex;
    [Export]
    private Texture2D[] ticketLockedTex;
    [Export]
	private Texture2D[] ticketAchievedTex;
	[Export]
	private Texture2D[] sqTexArray;

	/// <summary>
	/// Set in _Ready; the static OnHoverJackpotUpdate goes through it, so it must not be called
	/// before this node is ready.
	/// </summary>
	private static JackpotDisplayManager instance;

	private bool hoverStatus = false;
	private bool jackpotUnlocked = false;

	public override void _Ready()
	{
		instance = this;

		PlayerDataManager.AddListener(this);
		// Applies the current upgrade levels once at startup, as a later level-up would.
		OnLevelUp(PlayerDataManager.GetAllUpgradeLevels());

		PlayerDataManager.AddJackpotListener(this);
		UpdateJackpotStatus();

		jackpotContainer.Visible = false;
	}

	public override void _ExitTree()
    {
        PlayerDataManager.RemoveListener(this);
		PlayerDataManager.RemoveJackpotListener(this);

    }

	private void UpdateVis()
	{
		jackpotContainer.Visible = hoverStatus && jackpotUnlocked;
	}

	public static void OnHoverJackpotUpdate(bool newVisStatus)
	{
		instance.hoverStatus = newVisStatus;
		instance.UpdateVis();
	}

	//Level up listener
    public void OnLevelUp(long[] upgradeLevels)
	{
		// jackpotUnlocked only ever turns on.
		if(!jackpotUnlocked && PlayerDataManager.GetUpgradeLevel(UpgradeIndex.ScratchJackpot) > 0)
		{
			jackpotUnlocked = true;
			UpdateVis();
		}

		UpdateJackpotStatus();
    }

	//Jackpot listener
	public void OnJackpot(int jackpot)
	{
		UpdateJackpotStatus();
	}

	/// <summary>
	/// A ticket not yet unlocked shows as unknown; an unlocked one shows locked until its jackpot
	/// is won.
	/// </summary>
	private void UpdateJackpotStatus()
	{
		long[] upgradeLevels = PlayerDataManager.GetAllUpgradeLevels();
		for (int i = 0; i < jackpotSquareArray.Length; i++)
		{
			// ticketLockedTex and ticketAchievedTex share this index, so they must be at least as
			// long as jackpotSquareArray.
			jackpotSquareArray[i].Texture = !ScratchWorld.isTicketUnlocked(i, upgradeLevels) ? unknownTicketTex
				: PlayerDataManager.HasGotJackpot(i) ? ticketAchievedTex[i] : ticketLockedTex[i];
		}
	}
}
