/*
 * Drives the player's dart throwing. While aiming, _Process swings the arm anchor on a sine wave
 * each rendered frame. The per-tick OnUpdate callback, registered with UpdateCoordinatorNode in
 * _Ready, reads the input or a queued auto throw and spawns darts through the DartManager pool. A
 * throw switches to a cooldown counted in update ticks, while _Process steps the player animation
 * through dartA, dartB and dartC by elapsed seconds. When the cooldown ends, aiming resumes. Both
 * loops share isAimingMode, rotation and the cooldown fields.
 */
using Godot;

public partial class PlayerDarts : PlayerGear, LoopListener
{
    [Export] private AnimatedSprite2D playerAnim = default;
    [Export] private Node2D dartAnchor = default;
    [Export] private Node2D dartSpawnPt = default;
    [Export] private Sprite2D dartArm = default;
    [Export] private DartManager dartWorld = default;
    [Export] private Node2D playerRoot = default;

    private float rotation;

    private bool isAimingMode = true;
    private bool dartThrowButtonReleased = true;

    private float autoThrowTime = 5;
    private bool autoThrowQueued;

    /// <summary>
    /// Arm angles in radians. The aim sweep in _Process runs from rotationMin to rotationRegMax
    /// (-0.316 to -0.777), and rotationSafeMax stops 0.013 short of the far end.
    /// </summary>
    private const float rotationMin = -0.316f;
    private const float rotationRegMax = -(0.316f + 0.461f);
    private const float rotationSafeMax = -(0.316f + 0.461f - 0.013f);

    private const float BASE_AUTOTHROW_FRAMES = 750;

    /// <summary>
    /// Cooldown length in update ticks, recomputed on each throw as BASE_COOLDOWN_FRAMES divided by
    /// the auto-throw speed attribute.
    /// </summary>
    private float currentCooldownLimit = 72.9f;
    private float currentPauseTotalDuration = 1f;

    private const float PAUSE_A_SEC = 0.55f;
    private const float PAUSE_B_SEC = 0.9f;
    private const float ANIM_A_SEC = 0.58f;
    private const float ANIM_B_SEC = 0.3f;
    private const float ANIM_C_SEC = 0.1f;
    private const float NO_PAUSE_TIME = ANIM_A_SEC + ANIM_C_SEC + ANIM_B_SEC;
    /// <summary>
    /// Share of the total pause placed after phase A: 0.55 / 1.45, about 0.38, with the rest going
    /// after phase B.
    /// </summary>
    private const float PAUSE_A_RATIO = PAUSE_A_SEC / (PAUSE_A_SEC + PAUSE_B_SEC);

    private const float BASE_COOLDOWN_FRAMES = 72.9f;

    private int currentCooldown;
    private float animationProgress;
    private int animState; // 0 = A, 1 = B, 2 = C

    private static PlayerDarts instance;

    public override void _Ready()
    {
        SetReadyToThrow();
        UpdateCoordinatorNode.instance.AddListener(this);
        instance = this;
    }

    public override void _ExitTree()
    {
        UpdateCoordinatorNode.instance.RemoveListener(this);
    }

    /// <summary>
    /// Uses instance, which is the last PlayerDarts to run _Ready, so it needs one to have been
    /// readied first.
    /// </summary>
    public static void UpdateArmTexture(Texture2D armTex)
    {
        instance.dartArm.Texture = armTex;
    }

    /// <summary>
    /// Replaces the base reset rather than calling it: it restores either the aiming pose or the
    /// throw phase that matches the saved progress.
    /// </summary>
    public override void Reset()
    {
        if(isAimingMode)
        {
            SetReadyToThrow();
        }
        else
        {
            // ThrowDartAnim zeroes the cooldown and the progress, so both are saved first and
            // restored afterwards, keeping a reset mid-throw from restarting the cooldown.
            int cdLimit = currentCooldown;
            float animProgress = animationProgress;
            ThrowDartAnim();
            currentCooldown = cdLimit;
            animationProgress = animProgress;

            float totalDurationA = ANIM_A_SEC + currentPauseTotalDuration * PAUSE_A_RATIO;
            float totalDurationB = totalDurationA + ANIM_B_SEC + currentPauseTotalDuration * (1 - PAUSE_A_RATIO);

            if(animationProgress > totalDurationB)
            {
                playerAnim.Play("dartC");
                playerAnim.Frame = 0;
                animState = 2;
            }
            else if(animationProgress > totalDurationA)
            {
                animState = 1;
                playerAnim.Play("dartB");
                // Jumps to the frame matching time spent in the phase: 0.15 s into dartB is half
                // of its 0.3 s, so it lands on half of its frame count.
                playerAnim.Frame = Mathf.FloorToInt(Utils.clamp((animationProgress - totalDurationA) / ANIM_B_SEC, 0, 1) * playerAnim.SpriteFrames.GetFrameCount("dartB"));
            }
            else
            {
                animState = 0;
                playerAnim.Play("dartA");
                playerAnim.Frame = Mathf.FloorToInt(Utils.clamp(animationProgress / ANIM_A_SEC, 0, 1) * playerAnim.SpriteFrames.GetFrameCount("dartA"));
            }
        }
    }

    public override void _Process(double delta)
    {
        if(isActive && !isAimingMode)
        {
            animationProgress += (float)delta;

            float totalDurationA = ANIM_A_SEC + currentPauseTotalDuration * PAUSE_A_RATIO;
            float totalDurationB = totalDurationA + ANIM_B_SEC + currentPauseTotalDuration * (1 - PAUSE_A_RATIO);

            // At speed 1, A ends at 1.13 s (0.58 plus a 0.55 pause) and B at 2.33 s (plus 0.3 and
            // a 0.9 pause). C's 0.1 s then ends at 2.43 s, which is the 72.9-tick cooldown divided
            // by 30. The animState checks make each Play happen once per throw.
            if(animState < 2 && animationProgress > totalDurationB)
            {
                playerAnim.Play("dartC");
                animState = 2;
            }
            else if(animState < 1 && animationProgress > totalDurationA)
            {
                playerAnim.Play("dartB");
                animState = 1;
            }
        }

        // Keeps advancing while not aiming, so the next throw starts wherever the sine has
        // reached.
        rotation += (float)delta * 3.7f;
        dartAnchor.Rotation = (Mathf.Sin(rotation) * 0.5f + 0.5f) * -0.461f + rotationMin;
    }

    public void OnUpdate(long frame, float[] input)
    {
        if(!isAimingMode)
        {
            currentCooldown++;
            if(currentCooldown >= currentCooldownLimit)
            {
                SetReadyToThrow();
            }
        }

        // Throws need a value of at least 0, so an inactive gear never throws manually.
        float mouseInput = isActive ? input[0] : -1;

        // The auto timer counts down only while the upgrade is owned and nothing is queued. A
        // queued throw waits until aiming resumes and no manual press occurs.
        if(PlayerDataManager.GetUpgradeLevel(UpgradeIndex.DartsAutoThrow) > 0 && !autoThrowQueued)
        {
            autoThrowTime--;
            if(autoThrowTime <= 0)
            {
                autoThrowQueued = true;
            }
        }

        if(!isAimingMode) return;

        bool throwDarts;
        bool isAutoThrow = false;
        int dartsToThrow;
        // Mode 2 throws one dart, and only on a press the trial manager accepts. Queued auto
        // throws are left untouched here.
        if(DartModeControl.currentMode == 2)
        {
            dartsToThrow = 1;

            throwDarts = false;
            if(mouseInput >= 0)
            {
                throwDarts = DartModeControl.trialModeManager.TryStartThrow();
            }
            else
            {
                throwDarts = false;
            }
        }
        else
        {
            throwDarts = mouseInput >= 0;
            if(!throwDarts && autoThrowQueued)
            {
                autoThrowQueued = false;
                throwDarts = true;
                isAutoThrow = true;
            }
            dartsToThrow = (int)PlayerDataManager.GetAttribute(AttributeIndex.DARTS_TO_THROW);
        }

        if(throwDarts)
        {
            // Any throw restarts the auto timer at 750 ticks scaled by 0.95–1.05 and divided by
            // the speed attribute, which gives 713 to 788 ticks at speed 1.
            autoThrowTime = Mathf.Ceil(BASE_AUTOTHROW_FRAMES * (GD.Randf() * ANIM_C_SEC + 0.95f) / (float)PlayerDataManager.GetAttribute(AttributeIndex.DARTS_AUTOTHROW_SPEED));

            // Integer division: 3 darts give middle index 1, and 4 darts give 2.
            int midDartIndex = Mathf.FloorToInt(dartsToThrow / 2);
            float spreadAmount = 0.25f + 0.5f * Mathf.Abs(Mathf.Sin(rotation));
            Vector2 basePos = playerRoot.Position + dartAnchor.Position + dartSpawnPt.Position.Rotated(dartAnchor.Rotation);

            for(int i = 0; i < dartsToThrow; i++)
            {
                // The middle dart uses the same sine as the displayed arm, so it follows the arm's
                // angle. Each other dart is shifted in phase by spreadAmount per step away from
                // the middle.
                float spreadLerpVal = Mathf.Sin(rotation + (midDartIndex - i) * spreadAmount) * 0.5f + 0.5f;
                // Only the middle dart of a manual throw may reach the full rotationRegMax.
                float thisMax = isAutoThrow || i != midDartIndex ? rotationSafeMax : rotationRegMax;
                float angle = spreadLerpVal * (thisMax - rotationMin) + rotationMin;

                // On an auto throw mouseInput is negative, so the last argument falls below frame
                // - 1.
                dartWorld.GetDartPoolNode().CreateDart(false, basePos, Vector2.FromAngle(angle), frame - 1 + mouseInput);
                // Runs once per dart, but each call resets the same state, so several darts leave
                // the same cooldown as one.
                ThrowDartAnim();
            }
        }

    }

    private void SetReadyToThrow()
    {
        if(isActive)
        {
            playerAnim.Play("dart_aim");
        }
        isAimingMode = true;
        dartAnchor.Show();
    }

    private void ThrowDartAnim()
    {
        if(isActive)
        {
            playerAnim.SetFrameAndProgress(0, 0);
            playerAnim.Play("dartA");
        }
        isAimingMode = false;
        dartAnchor.Hide();
        currentCooldown = 0;
        // For example, speed 2 gives a 36.45-tick limit, and the pause becomes max(0, 1.215 -
        // 0.98) = 0.235 s.
        currentCooldownLimit = (float)(BASE_COOLDOWN_FRAMES / PlayerDataManager.GetAttribute(AttributeIndex.DARTS_AUTOTHROW_SPEED));
        currentPauseTotalDuration = Mathf.Max(0, currentCooldownLimit / 30f - NO_PAUSE_TIME);
        animationProgress = 0;
        animState = 0;
    }

    public void OnDraw(long frame, float part)
    {
        
    }
}
