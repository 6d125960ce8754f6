/*
 * Runs a prize wheel screen: it slides the wheel and prize board in and out, spins the wheel with
 * a decaying speed, and pays out the prize for the region where the wheel stops. _Ready stores the
 * hidden and visible positions and wires up the buttons. Each frame, _Process then runs four
 * separate parts: the show/hide animation driven by timer, the pointer recoil, either a paid spin
 * or a slow idle autoplay, and the timed earning of new spins once the wheel is unlocked.
 * SpinWheel spends a stored spin and sets wheelSpinTimer, which _Process reads as the wheel's
 * speed and counts down, settling the prize when it falls to 0.1.
 */
using Godot;

public partial class WheelManager : Node, LevelUpListener
{
    [Export]
    public Control wheelUiVis;

    [Export]
    public Node2D wheelGroup;
    [Export]
    public Node2D wheelPivot;
    [Export]
    public Node2D wheelPointer;

    [Export]
    public Control prizeBoard;
    [Export]
    public Node2D prizeBoardConnectionPoint;
    [Export]
    public Label[] prizeBoardLabelList;

    [Export]
    public BaseButton spinButton;

    [Export]
    public Node2D helper;
    [Export]
    public TextureButton helperButton;

    [Export]
    public Node2D boardGroup;

    [Export]
    public FuelManager fuelManager;
    [Export]
    public ShakerManager shakerManager;

    //rewardType: 0 = sushi, 1 = fuel, 2 = shaker

    private float[] anglesDeg = [4f, 17.8f, 55.8f, 125.5f, 213.5f];
    /// <summary>
    /// The region boundaries in anglesDeg give six regions, 0 to 5. These two arrays are indexed by
    /// region, so both need six entries. For example, region 2 gives 4 shaker uses and region 5
    /// gives 1 unit of fuel.
    /// </summary>
    private static int[] rewardType = [0, 0, 2, 0, 0, 1];
    private static int[] rewardAmount = [20, 10, 4, 3, 2, 1];
    public const float MAX_SPEED_RADIANS = 20f;
    public const float AUTO_SPEED = 0.24f;

    [Export]
    private SpriteNumberControlNode spinCountDisplay;

    [Export]
    private TextureRect[] winBorderArray;

    [Export]
    private BaseButton closeButton;

    public bool isVisible = false;

    private const int WHEEL_PITY_FOR_LUCKY = 40;

    public bool luckWinActive = false;

    [Export]
    private FloatUpAndFadeControl luckyPopup;

    private const int SUSHI_REWARD = 0;
    private const int FUEL_REWARD = 1;
    private const int SHAKER_REWARD = 2;


    private const float INTRO_MOVE_DURATION = 0.75f;
    private const float INTRO_DROP_START = 0.45f;
    private const float INTRO_DROP_DURATION_WITH_BOUNCE = 2.4f;
    private const float INTRO_DROP_DURATION = 0.55f;
    /// <summary>
    /// 0.45 + 2.4 = 2.85 s, the timer value at which the show animation is complete.
    /// </summary>
    private const float TOTAL_DURATION = INTRO_DROP_START + INTRO_DROP_DURATION_WITH_BOUNCE;
    /// <summary>
    /// Caps the hide animation so it reverses from at most 1.0 s. It is also passed as the literal
    /// 1 to the easing calls.
    /// </summary>
    private const float MAX_START_REVERSE = 1.0f;
    private const float BUTTON_FADE_DURATION = 0.6f;
    public float timer = 0;


    public Vector2 wheelHiddenPos;
    public Vector2 wheelVisiblePos;
    public Vector2 pbHiddenPos;
    public Vector2 pbVisiblePos;
    public Vector2 buttonHiddenPos;
    public Vector2 buttonVisiblePos;
    private const float POINTER_ROTATION_DURATION = 0.5f;
    private const float HORIZONTAL_MOVE = 900;
    private const float VERTICAL_MOVE = 450;
    private static Vector2 DEFAULT_SCALE = Vector2.One;

    private float wheelSpinTimer = 0f;
    private float pointerLastImpact = 0f;
    private float pointerRotationTimer = 0f;

    /// <summary>
    /// Scaled seconds per earned spin: 300 s at cooldown multiplier 1, 150 s at multiplier 2.
    /// </summary>
    private const float SPIN_GET_DURATION = 300f;
    private float spinGetTimer = 0f;
    private bool active = false;
    private bool shouldAutoplay = false;

    public override void _Ready()
    {
        helper.Visible = false;

        helperButton.Pressed += ToggleWheel;

        // The wheel hides 900 px to the left of its editor position and the prize board hides 450
        // px above its own.
        wheelHiddenPos = wheelGroup.Position - new Vector2(HORIZONTAL_MOVE, 0);
        wheelVisiblePos = wheelGroup.Position;
        pbHiddenPos = prizeBoard.Position - new Vector2(0, VERTICAL_MOVE);
        pbVisiblePos = prizeBoard.Position;

        wheelGroup.Position = wheelHiddenPos;
        prizeBoard.Position = pbHiddenPos;

        spinButton.Pressed += SpinWheel;

        closeButton.Pressed += CloseWheel;

        PlayerDataManager.AddListener(this);
        // Runs the unlock check once at load, so a wheel that is already unlocked starts active
        // without waiting for the next level-up.
        OnLevelUp(PlayerDataManager.GetAllUpgradeLevels());

        //Initialize non winnings
        for (int i = 0; i < 6; i++)
        {
            // Assumes prizeBoardLabelList has at least six labels, one per region.
            prizeBoardLabelList[i].Text = "WHEEL_AWARD_Desc" + i;
        }

        //Initialize winnings
        for (int i = 0; i < 2; i++)
        {
            // Slots 0 and 1 are one-time prizes; once won, they show the backup description
            // instead.
            if (PlayerDataManager.GetWheelWin(i)) // won big sushi prize
            {
                prizeBoardLabelList[i].Text = "WHEEL_BACKUP_Desc" + i;
            }
        }

        foreach (var border in winBorderArray)
        {
            border.Hide();
        }

        UpdateSpinCount();
    }
    public override void _ExitTree()
    {
        PlayerDataManager.RemoveListener(this);
    }

    public void ToggleWheel()
    {
        isVisible = !isVisible;

        // Capping the timer at 1.0 skips the long bounce part, so hiding takes at most one second
        // whatever the show progress was.
        if (!isVisible && timer > MAX_START_REVERSE) timer = MAX_START_REVERSE;

        if (isVisible)
        {
            shouldAutoplay = true;
        }
    }

    public void CloseWheel()
    {
        isVisible = false;

        if (!isVisible && timer > MAX_START_REVERSE) timer = MAX_START_REVERSE;
    }

    public override void _Process(double delta) //Delta is in seconds
    {
        // Wheel showing animation
        if ((isVisible && timer < TOTAL_DURATION) || (!isVisible && timer > 0))
        {
            // The timer runs forward while visible and backward while hidden, so toggling
            // mid-animation reverses smoothly from the current point.
            timer += (isVisible ? 1 : -1) * (float)delta;
            timer = Utils.clamp(timer, 0, TOTAL_DURATION);

            //Board horizontal offset
            float movePercent = Utils.smoothstep(0, MAX_START_REVERSE, timer / INTRO_MOVE_DURATION);

            // The board drop starts 0.45 s after the slide begins. For example, at timer 1.65 the
            // drop is at 1.2 / 2.4 = half its duration.
            float dropTimer = timer - INTRO_DROP_START;

            //Board: vertical move
            float dropPercentPB = 0;

            if (isVisible)
            {
                dropPercentPB = Utils.easeInBounce(0, MAX_START_REVERSE, dropTimer / INTRO_DROP_DURATION_WITH_BOUNCE, 2.0f);
                // While the bounce overshoots past 1, the connection point stretches vertically.
                // For example, at p = 1.1 the y scale is 1.3.
                prizeBoardConnectionPoint.Scale = new Vector2(MAX_START_REVERSE, MAX_START_REVERSE * (dropPercentPB > 1f ? dropPercentPB * 3 - 2 : 1));
            }
            else
            {
                // When hiding, timer is at most 1.0, so dropTimer is at most 0.55, which is
                // exactly INTRO_DROP_DURATION.
                dropPercentPB = Utils.smoothstep(0, MAX_START_REVERSE, dropTimer / INTRO_DROP_DURATION);
                prizeBoardConnectionPoint.Scale = DEFAULT_SCALE;
            }

            //UI items update
            boardGroup.Position = new Vector2(HORIZONTAL_MOVE * movePercent, 0);

            wheelGroup.Position = wheelHiddenPos + (wheelVisiblePos - wheelHiddenPos) * movePercent;
            prizeBoard.Position = pbHiddenPos + (pbVisiblePos - pbHiddenPos) * dropPercentPB;
        }

        //Update pointer rotation
        if (pointerRotationTimer < POINTER_ROTATION_DURATION)
        {
            // Each tick resets this timer, and the pointer then eases back from its kicked angle
            // to 0 over 0.5 s.
            pointerRotationTimer += (float)delta;

            float pointerProgress = pointerRotationTimer / POINTER_ROTATION_DURATION;

            wheelPointer.Rotation = Utils.easeOutBack(pointerLastImpact, 0, pointerProgress);
        }

        //Update wheel spin
        if (wheelSpinTimer > 0)
        {
            var wheelOldRegion = GetWheelRegion(wheelPivot.RotationDegrees);

            // For a lucky spin, the wheel stops as soon as it reaches region 0 after slowing below
            // 3. With the timer at 0 and the rotation at 2°, the rest of this block still runs
            // this frame, so the prize block below awards region 0 at once.
            if (luckWinActive && wheelSpinTimer < 3 && wheelOldRegion == 0) // early dial stop
            {
                luckWinActive = false;
                wheelSpinTimer = 0;
                wheelPivot.RotationDegrees = 2;

                luckyPopup.Start(0, 2);
            }

            // Speed in rad/s is the cube of the timer times 0.8, capped at 20. For example, t = 2
            // gives 6.4 and t = 1 gives 0.8, while t = 3 gives 21.6, capped to 20.
            float amountPerFrame = Mathf.Min(MAX_SPEED_RADIANS, wheelSpinTimer * wheelSpinTimer * wheelSpinTimer * 0.8f);

            // Limits one frame's turn to half a revolution, so a long frame cannot jump over
            // several regions.
            wheelPivot.Rotate(Mathf.Min(Mathf.Pi, amountPerFrame * (float)delta));

            // The timer loses 0.2 per second, so a spin starting at 2 to 3 lasts roughly 9.5 to
            // 14.5 s.
            wheelSpinTimer -= (float)delta / 5;

            var wheelNewRegion = GetWheelRegion(wheelPivot.RotationDegrees);
            if (wheelNewRegion != wheelOldRegion)
            {
                // Kicks the pointer back by (10 + speed) degrees, converted to radians. For
                // example, speed 6.4 gives -16.4°.
                pointerLastImpact = -(10 + amountPerFrame) / 180 * Mathf.Pi;
                wheelPointer.Rotation = pointerLastImpact;
                // Each region crossing takes a little extra off the timer, so the wheel slows
                // slightly faster.
                wheelSpinTimer -= 0.01f;

                pointerRotationTimer = 0;

                PlayAudio(Sfx.SUSHI_WHEEL_TICKER);
            }

            // Also catches the negative value left by the early lucky stop above.
            if (wheelSpinTimer <= 0.1)
            {
                wheelSpinTimer = 0;

                GD.Print([wheelNewRegion]);
                winBorderArray[wheelNewRegion].Show();
                AudioManager.PlayAudioWithInfo(Sfx.SUSHI_WHEEL_PRIZE, wheelNewRegion, 1f, 1f);

                if (wheelNewRegion == 0)
                {
                    AchievementManager.UnlockAchievement(Achievement.WHEEL_TOP_PRIZE);
                }

                // A first win of slot 0 or 1 is only recorded here, with no currency paid. Repeat
                // wins of those slots fall through to the regular reward.
                if (wheelNewRegion < 2 && !PlayerDataManager.GetWheelWin(wheelNewRegion))
                {
                    PlayerDataManager.MarkWheelWin(wheelNewRegion);
                }
                else // at this point, you either won a non-big sushi wheel prize, or a duplicate big sushi wheel prize
                {
                    if (rewardType[wheelNewRegion] == SUSHI_REWARD)
                    {
                        RibbonGainManager.AddImmediateMinsOfCurrency(rewardAmount[wheelNewRegion]);
                    }
                    else if (rewardType[wheelNewRegion] == FUEL_REWARD)
                    {
                        fuelManager.AddImmediateMinsOfFuel(rewardAmount[wheelNewRegion]);
                    }
                    else
                    {
                        shakerManager.AddRandomShakerUse(rewardAmount[wheelNewRegion]);
                    }
                }

                // wheelSpinTimer is already 0 at this point, so the button becomes enabled again
                // if spins remain.
                UpdateSpinButton();
                shouldAutoplay = false;
            }
        }
        else if (shouldAutoplay)
        {
            // automatically spin the wheel

            var oldWheelRegion = GetWheelRegion(wheelPivot.RotationDegrees);

            // Idle rotation at 0.24 rad/s while the screen is open and no paid spin is running. It
            // stops after the first spin is used.
            wheelPivot.Rotate(AUTO_SPEED * (float)delta);

            var newWheelRegion = GetWheelRegion(wheelPivot.RotationDegrees);
            if (newWheelRegion != oldWheelRegion)
            {
                pointerLastImpact = -(10f + AUTO_SPEED) / 180f * Mathf.Pi;
                wheelPointer.Rotation = pointerLastImpact;
                pointerRotationTimer = 0;

                PlayAudio(Sfx.SUSHI_WHEEL_TICKER);
            }
        }

        if (active)
        {
            // The cooldown multiplier is clamped to the range 1 to 2.
            float cooldownMulti = Utils.clamp((float)PlayerDataManager.GetAttribute(AttributeIndex.SUSHI_COOLDOWN_REDUCTION), 1, 2);
            spinGetTimer += (float)delta * cooldownMulti;

            if (spinGetTimer > SPIN_GET_DURATION)
            {
                // Subtracting the period instead of resetting to 0 keeps the leftover time, so no
                // progress is lost to frame overshoot.
                spinGetTimer -= SPIN_GET_DURATION;

                int spinsGained = 1;
                // The attribute is read as a probability; the spin is doubled when a uniform roll
                // in [0, 1) falls below it.
                if (GD.Randf() < PlayerDataManager.GetAttribute(AttributeIndex.WHEEL_DOUBLE_SPIN_CHANCE))
                {
                    spinsGained = 2;
                }

                PlayerDataManager.AddSpins(spinsGained);
                UpdateSpinCount();
            }
        }
    }

    private void UpdateSpinCount()
    {
        var spins = PlayerDataManager.GetSpinCount();

        spinCountDisplay.UpdateValue(CurrencyManager.GetBigIntForDisplay((System.Numerics.BigInteger)spins), -1);
        // Hides the counter when no spins remain.
        spinCountDisplay.Visible = (spins > 0);

        UpdateSpinButton();
    }
    private void UpdateSpinButton()
    {
        spinButton.Disabled = (wheelSpinTimer > 0) || (PlayerDataManager.GetSpinCount() <= 0);
    }

    private int GetWheelRegion(float rotationDeg)
    {
        // Example: 470° becomes 110°, which is below 125.5 (index 3), so it is region 3. Any angle
        // of 213.5° or more is region 5.
        rotationDeg %= 360;

        for (int i = 0; i < anglesDeg.Length; i++)
        {
            if (rotationDeg < anglesDeg[i])
            {
                return i;
            }
        }
        return anglesDeg.Length;
    }

    private void SpinWheel()
    {
        if (wheelSpinTimer > 0)
        {
            return;
        }

        if (PlayerDataManager.GetSpinCount() <= 0)
        {
            return;
        }

        PlayerDataManager.AddSpins(-1);
        UpdateSpinCount();

        // A random start between 2 and 3 varies both the spin length and where the wheel stops.
        wheelSpinTimer = GD.Randf() + 2;
        luckWinActive = false;

        if (!PlayerDataManager.GetWheelWin(0))
        {
            GD.Print(PlayerDataManager.GetWheelPity());

            // While slot 0 is still unwon, each normal spin raises the pity count. Once it reaches
            // 40, the spin instead starts at 3.6 and is forced to stop in region 0.
            if (PlayerDataManager.GetWheelPity() < WHEEL_PITY_FOR_LUCKY)
            {
                PlayerDataManager.AddWheelPity();
            }
            else
            {
                luckWinActive = true;
                wheelSpinTimer = 3.6f;
            }
        }

        UpdateSpinButton();
        shouldAutoplay = false;

        // Applies the backup label for a slot won on the previous spin, then clears that spin's
        // win highlight.
        for (int i = 0; i < 2; i++) //Go through the two possible winnings
        {
            if (PlayerDataManager.GetWheelWin(i)) // won big sushi prize
            {
                prizeBoardLabelList[i].Text = "WHEEL_BACKUP_Desc" + i;
            }
        }

        foreach (var border in winBorderArray)
        {
            border.Hide();
        }
    }

    public void OnLevelUp(long[] upgradeLevels)
    {
        // helper.Visible doubles as the already-activated flag, so this runs only once after the
        // unlock upgrade is bought.
        if (!helper.Visible && PlayerDataManager.GetUpgradeLevel(UpgradeIndex.SushiWheelUnlock) > 0)
        {
            active = true;
            helper.Visible = true;
        }
    }

    private void PlayAudio(Sfx audioSfx)
    {
        //Can't have it playing all at once when spinning
        if (timer < 0.1 || WorldController.CURRENT_WORLD != WorldController.SUSHI)
        {
            return;
        }
        AudioManager.PlayAudio(audioSfx, 1f, 1f);
    }
}
