/*
 * Drives the main pachinko ball economy, whose ball count is held by PlayerDataManager. _Process
 * fills a progress bar at a rate built from player attributes and adds balls each time it fills.
 * OnUpdate spends balls to spawn them from a button press or the lever's timer.
 * AddImmediateSecondsOfBallGains grants the fills a given span of seconds would produce in one
 * step. Every change goes through AdjustBallCount, so the display and the button's affordability
 * stay in step.
 */
using Godot;
using System;
using System.Numerics;

public partial class BallSpawnerMain : Node, LoopListener
{

    [Export] public long interval = 15;

    [Export] public long boostInterval = 6;

    [Export] public BallPoolNode ballPoolNode = null;

    [Export] public SpriteNumberControlNode ballCountDisplay = null;

    [Export] private Sprite2D progressBar = null;

    public long timer = 0;

    [Export] private SpawnLever spawnLever = null;

    [Export] private SpawnButton spawnButton = null;

    private const float PROGRESS_BAR_WIDTH = 248;
    private float progressTimer = 0;
    public bool isGolden = false;

    /// <summary>
    /// Cached so UpdateAffordability is called only when affordability flips; it starts false, so
    /// the first positive count notifies the button.
    /// </summary>
    private bool canAfford;

    [Export] private PachinkoPinManager pinManager = null;

    [Export] private PortalMoveManager portalMoveManager = null;

    public override void _Ready()
    {
        UpdateCoordinatorNode.instance.AddListener(this);
        UpdateBallCounts();
    }

    public override void _ExitTree()
    {
        UpdateCoordinatorNode.instance.RemoveListener(this);
    }

    public override void _Process(double delta)
    {
        if (!WorldController.IsWorldUnlocked(2))
        {
            return;
        }
        double progressBarRate =
            PlayerDataManager.GetAttribute(AttributeIndex.PACHI_BALL_GEN_RATE) *
            PlayerDataManager.GetAttribute(AttributeIndex.BOTH_BAR_FILL_RATE_MULTI) *
            (isGolden ? 2 : 1);

        if (SetCollectionCalc.IsSetBonusActive(2))
        {
            progressBarRate *= PlayerDataManager.GetMiniGameMulti(1);
        }

        this.progressTimer += (float)(delta * progressBarRate);
        // The bar fills after 15 rate-scaled seconds, so at a rate of 1.5 it fills in 10 real
        // seconds; overshoot past full is dropped when the timer resets.
        var progressRatio = this.progressTimer / 15f;
        if (progressRatio > 1f)
        {
            progressRatio = 1f;
            this.progressTimer = 0f;

            // The per-fill amount is the generation count times the pin multiplier, times the
            // janitor multiplier once that upgrade is owned, then rounded to a whole number.
            double amountToAdd = PlayerDataManager.GetAttribute(AttributeIndex.PACHI_BALL_GEN_COUNT) * pinManager.GetBallGenMulti();
            if (PlayerDataManager.GetUpgradeLevel(UpgradeIndex.SushiJanitorPachiBallGen) > 0)
            {
                amountToAdd *= PlayerDataManager.GetJanitorMulti();
            }

            BigInteger amtToAdd = new BigInteger(Math.Round(amountToAdd));

            // Pachinko ball jackpot
            if (GD.Randf() * 100 < PlayerDataManager.GetUpgradeLevel(UpgradeIndex.PachinkoBallUpJackpot))
            {
                // The upgrade level acts as a percent chance: at level 5, Randf()*100 falls below
                // 5 about one time in twenty.
                amtToAdd *= 7;
            }

            AdjustBallCount(amtToAdd);

            if (WorldController.CURRENT_WORLD == 2)
            {
                if (!WorldController.IsWorldUnlocked(3))
                {
                    AudioManager.PlayAudio(Sfx.PACHI_BAR_FILLED);
                }
            }

        }

        // The width is floored to whole pixels, and on the frame the bar fills it is drawn at full
        // width before restarting from zero next frame.
        float progressBarWidth = Mathf.Floor(PROGRESS_BAR_WIDTH * progressRatio);

        this.progressBar.RegionRect = new Rect2(0, 0, progressBarWidth, 7);
    }

    public void OnUpdate(long frame, float[] input)
    {
        bool createBall = this.spawnButton.pressed;
        // The press is consumed every tick, so one press spawns at most one ball, and a press
        // skips the lever timer for that tick.
        this.spawnButton.pressed = false;

        if (!createBall && this.spawnLever.currentLeverState > 0)
        {
            this.timer++;
            // Lever state 2 or higher uses the faster boost interval.
            long maxInterval = this.spawnLever.currentLeverState > 1 ? this.boostInterval : this.interval;
            if (this.timer > maxInterval)
            {
                this.timer = 0;
                createBall = true;
            }
        }

        if (createBall)
        {
            int ballsUnlocked = (int)PlayerDataManager.GetAttribute(AttributeIndex.PACHI_BALLS_UNLOCKED);
            int level = 0;
            long leastNumber = 1;
            BigInteger count = PlayerDataManager.GetPachiBallCount();

            // The cost is 10 to the power of the level: with 3 ball types unlocked and 250 balls,
            // the loop reaches level 2 at a cost of 100; with 5 balls it stays at level 0, costing
            // 1.
            for (int i = 1; i < ballsUnlocked; i++)
            {
                if (count >= leastNumber * 10)
                {
                    level++;
                    leastNumber *= 10;
                }
            }

            // Ball level is the most valuable unlocked ball type
            // that can be afforded at the time of spawn.
            if (PlayerDataManager.GetPachiBallCount() < leastNumber)
            {
                return;
            }

            // If the pool cannot create a ball, nothing is deducted.
            if (!this.ballPoolNode.CreateBall(level, frame, this.portalMoveManager.portalPosition))
            {
                return;
            }

            AdjustBallCount(-leastNumber);
        }
    }

    public void AdjustBallCount(BigInteger change)
    {

        PlayerDataManager.AdjustPachiBallCount(change);
        UpdateBallCounts();
    }
    private void UpdateBallCounts()
    {
        BigInteger ballCount = PlayerDataManager.GetPachiBallCount();
        this.ballCountDisplay.UpdateValue(CurrencyManager.GetBigIntForDisplay(ballCount));

        // The cheapest ball costs 1, so any positive count can afford a spawn.
        bool newCanAfford = ballCount > 0;
        if (this.canAfford != newCanAfford)
        {
            this.canAfford = newCanAfford;
            this.spawnButton.UpdateAffordability(this.canAfford);
        }
    }

    // Unused
    public void OnDraw(long frame, float part) { }

    internal System.Numerics.BigInteger AddImmediateSecondsOfBallGains(double seconds)
    {
        double progressBarRate =
            PlayerDataManager.GetAttribute(AttributeIndex.PACHI_BALL_GEN_RATE) *
            PlayerDataManager.GetAttribute(AttributeIndex.BOTH_BAR_FILL_RATE_MULTI) *
            (isGolden ? 2 : 1);

        if (SetCollectionCalc.IsSetBonusActive(2))
        {
            progressBarRate *= PlayerDataManager.GetMiniGameMulti(1);
        }

        seconds *= progressBarRate;
        // Only whole fills count and progressTimer is untouched: 100 seconds at rate 1.5 gives 10
        // fills, and with a per-fill amount of 3 adds and returns 30; the janitor multiplier and
        // jackpot are not applied here.
        BigInteger amtToAdd = new BigInteger(Math.Floor(seconds / 15));
        if (amtToAdd >= 1)
        {
            double amountToAdd = PlayerDataManager.GetAttribute(AttributeIndex.PACHI_BALL_GEN_COUNT) * pinManager.GetBallGenMulti();
            amtToAdd *= new BigInteger(Math.Round(amountToAdd));
            AdjustBallCount(amtToAdd);
        }

        return amtToAdd;
    }
}
