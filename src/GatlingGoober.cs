/*
 * Drives a gatling turret that stays hidden until its upgrade is bought and then fires darts into
 * a DartPoolNode. It hooks into the update loop and into attribute changes when it is ready, and
 * it unhooks from both when it leaves the tree. Each update counts frames and fires once the count
 * passes a delay taken from the speed attribute. The precision attribute narrows the random firing
 * angle. A jackpot switches the turret to a gold animation and a higher rate multiplier.
 */
using Godot;

public partial class GatlingGoober : Node2D, LoopListener, AttributeChangeListener
{
    [Export] public DartPoolNode dartPoolNode;
    [Export] public AnimatedSprite2D anim;
    [Export] public Node2D dartSpawnPtA, dartSpawnPtB;
    [Export] public Label dartFireRateDisplay;
    [Export] public BaseButton button;
    public int currentFrameDelay;
    /// <summary>
    /// Starts at -1 so the first rate calculation always writes the label.
    /// </summary>
    int currentFireRateForText = -1;
    public bool active, pause;
    public int frames;
    public float animFrames;
    public float myRotation = 0.5f;
    public bool isGolden = false;
    public override void _Ready()
    {
        UpdateCoordinatorNode.instance.AddListener(this);
        Visible = false;
        animFrames = anim.SpriteFrames.GetFrameCount("default");
        PlayerDataManager.AddAttributeListener(this);
        OnAttributeUpdate();
        dartFireRateDisplay.Visible = false;
        button.Pressed += () =>
        {
            dartFireRateDisplay.Visible = !dartFireRateDisplay.Visible;
        };
    }

    public override void _ExitTree()
    {
        PlayerDataManager.RemoveAttributeListener(this);
        UpdateCoordinatorNode.instance.RemoveListener(this);
    }
    public void OnUpdate(long frame, float[] input)
    {
        if (!active)
        {
            bool activate = PlayerDataManager.GetUpgradeLevel(UpgradeIndex.DartsGattlingGoober) > 0;
            if (activate)
            {
                active = true;
                Visible = true;
                // Starting the counter at 100 lets the first dart fire right away whenever the
                // delay is 100 or less.
                frames = 100;
            }
            else { return; }
        }

        myRotation += 1;
        float startRadian = -0.82f, endRadian = -0.325f;
        float accuracyImprovement = Utils.clamp((float)PlayerDataManager.GetAttribute(AttributeIndex.DARTS_GATTLING_GOOBER_PRECISION), 0, 1);
        // Precision 0 gives the full random spread from −0.82 to −0.325 rad. Precision 1 gives ld
        // = 0, which fixes the angle at 0.59·(−0.495) − 0.325 ≈ −0.617.
        float linearDistribution = (1 - accuracyImprovement) * (1 - accuracyImprovement);
        float randomValue = ((linearDistribution * GD.Randf() + (1 - linearDistribution) * 0.59f) * (startRadian - endRadian) + endRadian);
        Vector2 pos = Position + GetChild<Node2D>(0).Position + Utils.smoothbounce(dartSpawnPtA.Position, dartSpawnPtB.Position, anim.Frame / animFrames);

        if (DartModeControl.currentMode == 2)
        {
            return;
        }
        if (pause)
        {
            return;
        }
        frames++;
        if (frames > currentFrameDelay)
        {
            frames = 0;
            // The spawn point sits 24 px back along the firing direction from the offset muzzle
            // position.
            dartPoolNode.CreateDart(true, pos + new Vector2(5, -5) - 24 * Vector2.FromAngle(randomValue), Vector2.FromAngle(randomValue), frame);
        }
    }
    public void OnAttributeUpdate()
    {
        OnFireRateChanged();
    }
    public void OnFireRateChanged()
    {
        float gattlingLevel = (float)PlayerDataManager.GetAttribute(AttributeIndex.DARTS_GATTLING_GOOBER_SPEED);
        if (isGolden)
        {
            gattlingLevel *= 1.5f;
        }
        // Level 2 gives 100 / 2 = 50 frames between darts and a label of floor(1800 / 50) = 36 per
        // minute, treating 30 updates as one second. When golden, level 2 becomes 3, giving a
        // delay of 33.
        double actualFireRate = 100 / gattlingLevel;

        currentFrameDelay = Mathf.RoundToInt(actualFireRate);
        var dpm = Mathf.FloorToInt(30 * 60 / actualFireRate);
        if (dpm != currentFireRateForText)
        {
            currentFireRateForText = dpm;
            dartFireRateDisplay.Text = Utils.TranslationReplace("DARTS_PER_MIN", currentFireRateForText);
        }
        anim.SpeedScale = (float)(0.85 + 0.1 * gattlingLevel);
    }
    public void OnDraw(long frame, float part)
    {
    }

    public void OnJackpot()
    {
        anim.Play("gold");
        // The 1.5x rate takes effect only at the next OnFireRateChanged call.
        isGolden = true;
    }

    public override void _Notification(int what)
    {
        // Rebuilds the label in the new language, using the stored rate.
        if (what == NotificationTranslationChanged)
        {
            dartFireRateDisplay.Text = Utils.TranslationReplace("DARTS_PER_MIN", currentFireRateForText);
        }
    }
}
