/*
 * Accrues sushi fuel over time and lets the player spend it to place a sushi of a chosen tier on
 * the grid. On each update, fractional fuel parts are gathered and converted into whole units,
 * which go to PlayerDataManager.AddFuel along with a max that is recomputed from the current rate.
 * _Ready wires both buttons and registers this node as a loop listener, and _ExitTree undoes that
 * registration. The selected tier, the golden flag and maxFuel are shared by the button handlers,
 * OnUpdate and the immediate grant, and each change ends in a display or button refresh.
 */
using Godot;
using System;

public partial class FuelManager : Node, LoopListener
{
    [Export] private SpriteNumberControlNode currentFuelDisplay;
    [Export] private SpriteNumberControlNode maxFuelDisplay;
    [Export] private Sprite2D progressBar;
    [Export] private TextureButton changeSushiButton;

    [Export] private Sprite2D sushiButtonDisplay;
    [Export] private SpriteNumberControlNode sushiButtonTierValDisplay;
    [Export] private TextureButton useFuelButton;
    [Export] private Texture2D[] fuelButtonGoldSet;

    [Export] private SushiGridManager sushiGridManager;

    private const int FRAMES_TO_INC = 3;
    private int frames = 0;

    private const long FUEL_PARTS_TO_UNIT = 600;
    private long currentFuelParts = 0;
    private long maxFuel = 3;

    private int currentSushi = 0;


    private long GetSushiCost()
    {
        // Cost grows geometrically by tier: tier 0 costs 10, tier 1 floor(19.5) = 19, and tier 2
        // floor(38.025) = 38.
        return (long)Mathf.Floor(10 * Mathf.Pow(1.95f, currentSushi));
    }

    public override void _Ready()
    {
        sushiButtonDisplay.Texture = sushiGridManager.GetSushiTex(currentSushi);
        // Tier labels are one-based, so tier 0 shows "1"; 30 is the base font index, which tier
        // changes offset.
        sushiButtonTierValDisplay.UpdateValue("" + 1, 30);

        UpdateCurrentFuel();

        useFuelButton.Pressed += () =>
        {
            long sushiCost = GetSushiCost();
            if (PlayerDataManager.GetFuel() >= sushiCost)
            {
                // Fuel is only spent if the grid accepted the sushi, and the refresh below runs
                // either way.
                if (sushiGridManager.AttemptAddSushi(currentSushi))
                {
                    PlayerDataManager.SpendFuel(sushiCost);
                }
            }
            UpdateCurrentFuel();
        };

        changeSushiButton.Pressed += () =>
        {
            // Cycling tiers needs the SushiChangeStart upgrade, so without it the button does
            // nothing.
            if (PlayerDataManager.GetUpgradeLevel(UpgradeIndex.SushiChangeStart) <= 0)
            {
                return;
            }
            //If the Shushi change button has been pressed at least once hide the tutorial message
            long tutFlag = PlayerDataManager.GetTutCounter(TutorialCounter.TUTORIAL_SUSHI_BTN);
            if (tutFlag <= 0)
            {
                PlayerDataManager.UpdateTutCounter(TutorialCounter.TUTORIAL_SUSHI_BTN, 1);
            }

            long additionalSushiLvlsAsVal = PlayerDataManager.GetUpgradeLevel(UpgradeIndex.SushiStartMaxUp);

            // With SushiStartMaxUp at level 1 there are 3 tiers, so currentSushi cycles 0, 1, 2,
            // 0.
            int maxSushiLvls = 2 + (int)additionalSushiLvlsAsVal;

            currentSushi = (currentSushi + 1) % maxSushiLvls;
            sushiButtonDisplay.Texture = sushiGridManager.GetSushiTex(currentSushi);
            int fontIndex = 30 + SushiUtils.GetFontIndexOffset(currentSushi);
            sushiButtonTierValDisplay.UpdateValue("" + (currentSushi + 1), fontIndex);

            // Resetting the timer replays the bounce animation in _Process.
            changeSushiBounceTimer = 0;

            // The cost depends on the tier, so enablement must be re-evaluated.
            UpdateFuelButton();
        };

        // Registration is what makes OnUpdate run, and it must be matched by the removal in
        // _ExitTree.
        UpdateCoordinatorNode.instance.AddListener(this);
    }

    public override void _ExitTree()
    {
        UpdateCoordinatorNode.instance.RemoveListener(this);
    }

    private float changeSushiBounceTimer = 0f;
    [Export] private Texture2D fullButtonTex;
    [Export] private Texture2D pressButtonTex;
    private const float DURATION = 0.5f;
    public override void _Process(double delta)
    {
        if (changeSushiBounceTimer < DURATION)
        {
            changeSushiBounceTimer += (float)delta;

            float x = changeSushiBounceTimer / DURATION;

            // The last frame can push the timer past DURATION, so progress is clamped to 1.
            if (x > 1) x = 1;

            var newScalef = Utils.easeInBounce(0.5f, 1.0f, x, 2);

            sushiButtonDisplay.Scale = new Vector2(newScalef, newScalef);
        }
    }

    private const float PROGRESS_BAR_WIDTH = 240f;
    private bool isGolden = false;

    public void OnUpdate(long frame, float[] input)
    {
        // No fuel accrues until world 3 is unlocked.
        if (!WorldController.IsWorldUnlocked(3))
        {
            return;
        }
        frames++;
        // Fuel accrues on every third update: 600 accruals a minute, one unit per 600 parts.
        if (frames >= FRAMES_TO_INC)
        {
            frames = 0;

            double amountToAdd = PlayerDataManager.GetAttribute(AttributeIndex.SUSHI_FUEL_PER_MINUTE);
            amountToAdd *= PlayerDataManager.GetAttribute(AttributeIndex.SUSHI_FUEL_MULTI);
            if(PlayerDataManager.GetUpgradeLevel(UpgradeIndex.SushiJanitorFuel) > 0)
            {
                amountToAdd *= PlayerDataManager.GetJanitorMulti();
            }

            if (isGolden)
            {
                amountToAdd *= 2;
            }

            if (SetCollectionCalc.IsSetBonusActive(0))
            {
                amountToAdd *= PlayerDataManager.GetMiniGameMulti(0);
            }

            long maxFuelOld = maxFuel;
            double maxFuelRate = PlayerDataManager.GetAttribute(AttributeIndex.SUSHI_FUEL_MAX_FROM_RATE);
            // The max tracks the current rate: a rate of 60 parts with maxFuelRate 10 gives
            // maxFuel 600.
            maxFuel = (long)Math.Floor(amountToAdd * maxFuelRate);
            // Any fractional part of the rate is dropped on each accrual.
            currentFuelParts += (long)amountToAdd;

            // The check is strictly greater, so exactly 600 parts waits one more accrual; 1250
            // parts adds 2 units and keeps 50.
            if (currentFuelParts > FUEL_PARTS_TO_UNIT)
            {
                PlayerDataManager.AddFuel((long)Math.Floor(currentFuelParts / (FUEL_PARTS_TO_UNIT * 1d)), maxFuel);

                currentFuelParts = currentFuelParts % FUEL_PARTS_TO_UNIT;
                UpdateCurrentFuel();

            }else if(maxFuelOld != maxFuel)
            {
                // The max can change without any new units, and the display must still show it.
                UpdateCurrentFuel();
            }
        }
    }

    private void UpdateCurrentFuel()
    {
        UpdateFuelButton();


        currentFuelDisplay.UpdateValue(CurrencyManager.GetBigIntForDisplay(PlayerDataManager.GetFuel()), -1);
        maxFuelDisplay.UpdateValue(CurrencyManager.GetBigIntForDisplay(maxFuel), -1);

        // Bar width scales with the fill ratio: fuel 1 of max 3 gives floor(80) = 80 of 240
        // pixels.
        float neededWidth = Mathf.Floor(PROGRESS_BAR_WIDTH * ((float)PlayerDataManager.GetFuel() / maxFuel));
        progressBar.RegionRect = new Rect2(0, 0, neededWidth, 14);
    }

    public void UpdateFuelButton()
    {
        // The disabled texture shows the reason: the full texture if the grid is full, otherwise
        // the press texture when fuel is short.
        useFuelButton.Disabled = (sushiGridManager.IsFull() || PlayerDataManager.GetFuel() < GetSushiCost());
        if (sushiGridManager.IsFull())
        {
            useFuelButton.TextureDisabled = fullButtonTex;
        }
        else
        {
            useFuelButton.TextureDisabled = pressButtonTex;
        }
    }

    public void AddImmediateMinsOfFuel(long mins)
    {

        // This uses the same multiplier chain as OnUpdate, read as units per minute, since 600
        // accruals of N parts each make N units; rate 5 for 10 minutes adds 50 units.
        double amountToAdd = PlayerDataManager.GetAttribute(AttributeIndex.SUSHI_FUEL_PER_MINUTE);
        amountToAdd *= PlayerDataManager.GetAttribute(AttributeIndex.SUSHI_FUEL_MULTI);

        if (PlayerDataManager.GetUpgradeLevel(UpgradeIndex.SushiJanitorFuel) > 0)
        {
            amountToAdd *= PlayerDataManager.GetJanitorMulti();
        }
        if (isGolden)
        {
            amountToAdd *= 2;
        }

        if (SetCollectionCalc.IsSetBonusActive(0))
        {
            amountToAdd *= PlayerDataManager.GetMiniGameMulti(0);
        }

        double maxFuelRate = PlayerDataManager.GetAttribute(AttributeIndex.SUSHI_FUEL_MAX_FROM_RATE);
        maxFuel = (long)Math.Floor(amountToAdd * maxFuelRate);

        PlayerDataManager.AddFuel((long)Mathf.Floor(mins * amountToAdd), maxFuel);
        UpdateCurrentFuel();
    }

    public void OnDraw(long frame, float part)
    {

    }

    internal void UpdateShowTier(bool showTier)
    {
        sushiButtonTierValDisplay.Visible = showTier;
    }

    internal void ResetFuel()
    {
        PlayerDataManager.ResetFuel();

        // Only the button is refreshed here, not the number displays or the bar.
        UpdateFuelButton();
    }

    internal void MakeGolden()
    {
        // The gold set is read as 0 normal, 1 pressed (also the not-full disabled texture), 2 full
        // and 3 hover, so it needs at least four entries.
        pressButtonTex = fuelButtonGoldSet[1];
        fullButtonTex = fuelButtonGoldSet[2];

        useFuelButton.TextureNormal = fuelButtonGoldSet[0];
        useFuelButton.TextureHover = fuelButtonGoldSet[3];
        useFuelButton.TexturePressed = fuelButtonGoldSet[1];

        UpdateFuelButton();

        // Golden doubles accrual both in OnUpdate and in AddImmediateMinsOfFuel.
        isGolden = true;
    }
}
