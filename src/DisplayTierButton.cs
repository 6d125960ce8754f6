/*
 * Toggles whether the sushi grid and fuel manager show tiers, and reveals the toggle only once the
 * SushiTierUnlock upgrade level is above zero. Each press flips ShowTier and pushes it to both
 * managers.
 */
using Godot;

public partial class DisplayTierButton : Control, LevelUpListener
{
	[Export] private TextureButton button;

	[Export] private SushiGridManager sushiGridManager;
    [Export] private FuelManager fuelManager;

	public bool ShowTier;

	public override void _Ready()
	{
		UpdateShowTier();
		button.Pressed += () =>
		{
			ShowTier = !ShowTier;
			UpdateShowTier();
		};

		this.Visible = false;
		PlayerDataManager.AddListener(this);
        OnLevelUp(PlayerDataManager.GetAllUpgradeLevels());
	}
	
	public override void _ExitTree()
	{
		PlayerDataManager.RemoveListener(this);
	}

    public void OnLevelUp(long[] upgradeLevels)
    {
        // The !Visible check means tiers are switched on only at the first unlock, so later
        // level-ups leave the player's choice alone.
        if (!Visible && PlayerDataManager.GetUpgradeLevel(UpgradeIndex.SushiTierUnlock) > 0)
        {
            Visible = true;
            button.ButtonPressed = true;
            ShowTier = true;
            UpdateShowTier();
        }
    }

    private void UpdateShowTier()
    {
        sushiGridManager.UpdateShowTier(ShowTier);
        fuelManager.UpdateShowTier(ShowTier);
    }
}
