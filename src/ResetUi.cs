/*
 * Runs the reset panel, which clears the sushi fuel upgrades, the board and the fuel in exchange
 * for a higher janitor multiplier. The ghost button toggles the panel, and each opening refreshes
 * the level displays and works out the multiplier on offer. Confirming applies the reset and
 * stores that value. As a level-up listener, it also reveals the ghost once the janitor is
 * unlocked and shows one gain row per owned janitor power-up, resizing the box to fit.
 */
using Godot;
using System;
using System.Numerics;

public partial class ResetUi : Control, LevelUpListener
{
    [Export] Node2D ghostContainer;
    [Export] TextureButton ghostButton;
    [Export] SushiGridManager sushiGridManager;
    [Export] FuelManager fuelManager;
    [Export] SpriteNumberControlNode resetBonusMini;
    [Export] Control sizer;
    [Export] TextureButton closeButton;
    [Export] ResetUiUpgradeNode[] resetUiUpgradeNodes;
    [Export] SpriteNumberControlNode janitorMultiDisplay;
    [Export] Control[] gainRow;
    [Export] TextureButton confirmButton;

    /// <summary>
    /// Position matters: OnOpen pairs upgToReset[i] with resetUiUpgradeNodes[i], so both arrays
    /// must keep the same order and length.
    /// </summary>
    public UpgradeIndex[] upgToReset = { UpgradeIndex.SushiFuelUp1, UpgradeIndex.SushiFuelUp2, UpgradeIndex.SushiFuelUp3, UpgradeIndex.SushiFuelUp4, UpgradeIndex.SushiFuelUp5, UpgradeIndex.SushiFuelCap1, UpgradeIndex.SushiFuelCap2 };
    /// <summary>
    /// Entry i controls gainRow[i + 1], so gainRow needs one more element than this array.
    /// </summary>
    public UpgradeIndex[] janitorPowerUps = { UpgradeIndex.SushiJanitorFuel, UpgradeIndex.SushiJanitorDmg, UpgradeIndex.SushiJanitorPachiBallGen, UpgradeIndex.SushiJanitorGachaGain };

    double janitorMulti = 1;

    public override void _Ready()
    {
        Visible = false;
        ghostContainer.Visible = false;
        // Starts at 1 because row 0 always stays visible.
        for (int i = 1; i < gainRow.Length; i++)
        {
            gainRow[i].Visible = false;
        }
        UpdateBoxSize(1);
        ghostButton.Pressed += ToggleUi;
        confirmButton.Pressed += DoReset;
        closeButton.Pressed += CloseUi;
        resetBonusMini.UpdateValue(NumberFormat.ThreeDigits(PlayerDataManager.GetJanitorMulti()));

        PlayerDataManager.AddListener(this);
        // Applies the current levels once, before any level-up event arrives.
        OnLevelUp(PlayerDataManager.GetAllUpgradeLevels());
    }

    public override void _ExitTree()
    {
        PlayerDataManager.RemoveListener(this);
    }

    public void ToggleUi()
    {
        Visible = !Visible;
        if (Visible)
        {
            OnOpen();
        }
    }

    public void CloseUi()
    {
        Visible = false;
    }

    public void OnOpen()
    {
        for (int i = 0; i < upgToReset.Length; i++)
        {
            long level = PlayerDataManager.GetUpgradeLevel(upgToReset[i]);
            resetUiUpgradeNodes[i].Visible = level > 0L;
            if (level > 0L)
            {
                resetUiUpgradeNodes[i].lvlDisplay.UpdateValue(CurrencyManager.GetBigIntForDisplay(new BigInteger(level)));
            }
        }




        // Example: a best sushi of 9 gives 1.2 + 0.1 × 3 = 1.5, and any best of 6 or below gives
        // 1.2.
        janitorMulti = 1.2 + 0.1 * Math.Max(0, PlayerDataManager.GetBestSushi() - 6);

        janitorMultiDisplay.UpdateValue(NumberFormat.TwoDecimalsAlways(janitorMulti));

        // Enabled only when the offer beats the stored multiplier.
        confirmButton.Disabled = janitorMulti <= PlayerDataManager.GetJanitorMulti();
    }

    public void OnLevelUp(long[] upgradeLevels)
    {
        if (!ghostContainer.Visible && PlayerDataManager.GetUpgradeLevel(UpgradeIndex.SushiJanitorUnlock) > 0L)
        {
            ghostContainer.Visible = true;
        }
        // Starts at 1 to count the always-visible first row.
        int countVis = 1;
        for (int i = 0; i < janitorPowerUps.Length; i++)
        {
            if (PlayerDataManager.GetUpgradeLevel(janitorPowerUps[i]) > 0L)
            {
                gainRow[i + 1].Visible = true;
                countVis++;
            }
        }

        UpdateBoxSize(countVis);
    }
    void UpdateBoxSize(int visCount)
    {
        // Example: three visible rows give 210 + 3 × 28 = 294. Counts below 2 still size the box
        // for two rows.
        visCount = Utils.clampI(visCount, 2, 5);
        Size = new Godot.Vector2(Size.X, 210 + visCount * (8 + 20));
    }
    public void DoReset()
    {
        PlayerDataManager.ResetUpgrades(upgToReset);
        sushiGridManager.ResetBoard();
        fuelManager.ResetFuel();

        PlayerDataManager.SetJanitorMulti(janitorMulti);
        // Stays disabled until the next OnOpen recomputes the offer.
        confirmButton.Disabled = true;
        CloseUi();
        resetBonusMini.UpdateValue(NumberFormat.ThreeDigits(PlayerDataManager.GetJanitorMulti()));
    }
}
