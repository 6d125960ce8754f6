/*
 * Shows one die in a bucket and animates it each frame in one of three modes: fading out and
 * freeing itself, idling with a grow-in then a vertical bob, or, once rolled, tinting the trash
 * button on hover. Button presses only report the bucket index to the DiceController, so connect
 * must run before presses are handled; _ExitTree detaches the handlers.
 */
using Godot;

public partial class DiceContainer : Node2D, BucketItem
{

    private const float FADE_DURATION = 1f;
    private const float NUM_POS_Y = -50f;

    [Export]
    public TextureButton diceButton;
    [Export]
    public Sprite2D diceDisplay;
    [Export]
    public Sprite2D diceNumDisplay;
    [Export]
    public TextureButton trashButton;

    public int diceType;
    public int bucket;
    private DiceController controller;

    private float fadeTime = 0.0f;
    public bool fade = false;

    private const float SINE_MOVEMENT = 3.0f;
    private const float SCALE_DURATION = 0.36f;
    private float scaleTimer = 0.0f;
    private float sineTimer = 0.0f;
    public bool roll = false;

    private Vector2 centerPos;

    public override void _Ready()
    {
        // The bob is added to this stored position each frame, so the offset never accumulates.
        centerPos = diceDisplay.Position;
        trashButton.Visible = false;
    }

    public override void _Process(double delta)
    {
        float frameDelta = (float) delta;
        if (fade) {
            fadeTime += frameDelta;
            float factor = fadeTime / FADE_DURATION;
            if (factor >= 1.0f) {
                factor = 1.0f;
                this.Visible = false;
                // QueueFree deletes the node after the frame, so the clamped factor still applies
                // zero alpha this frame.
                this.QueueFree();
            }

            float scatterActivate = Mathf.Min(1f, factor * 1.25f);
            // x*x - x dips to -0.25 at x = 0.5, so the number rises 25 units by factor 0.4 and is
            // back in place by factor 0.8.
            float scatterFactor = 100 * (scatterActivate * scatterActivate - scatterActivate);
            float modulate = Utils.smoothstep(1.0f, 0f, factor);
            this.Modulate = new Color(1, 1, 1, modulate);
            diceNumDisplay.Position = new Vector2(0f, NUM_POS_Y + scatterFactor);
            return;
        } else if (!roll) {
            // perform dice growing animation
            if (scaleTimer < 1.0f) {
                // The timer reaches 1 after 0.36 s, after which this block is skipped and the
                // scale stays fixed.
                scaleTimer += frameDelta / SCALE_DURATION;
                if (scaleTimer > 1.0f) {
                    scaleTimer = 1.0f;
                } 
                float scale = Utils.smoothstep(0.1f, 1.0f, scaleTimer);
                diceDisplay.Scale = new Vector2(scale, scale);
            }

            // default animation
            sineTimer += frameDelta;
            diceDisplay.Position = centerPos + new Vector2(0, Mathf.Sin(sineTimer) * SINE_MOVEMENT);
            return;
        } else if (trashButton.Visible) {
            trashButton.SelfModulate = trashButton.IsHovered() ? Utils.DEFAULT_COLOR : Utils.INACTIVE_GREY_COLOR;
            return;
        }
    }
    
    public void connect(DiceController controller) {
        this.controller = controller;
        diceButton.Pressed += OnDicePressed;
        trashButton.Pressed += OnTrashPressed;
    }

    public override void _ExitTree() {
        diceButton.Pressed -= OnDicePressed;
        trashButton.Pressed -= OnTrashPressed;
    }

    public void OnDicePressed() {
        controller.OnDicePressed(bucket);
    }

    public void OnTrashPressed() {
        controller.OnTrashPressed(bucket);
    }

    public void SetPositionFromBucket(PachinkoData pachinkoData) {
        Vector2 pos = pachinkoData.bucketPositions[bucket];
        // bucket must be a valid index into bucketPositions; half the spacing width shifts the die
        // to the bucket's middle.
        this.Position = pos + new Vector2(pachinkoData.spacingWidth / 2, 0);
    }

}
